/*
 * Holds a three-part dotted version and orders versions against each other. Parsing splits the
 * text on dots and runs int.Parse on each part, and ContainAll compares the parts from first to
 * last.
 */
using System;

/// <summary>
/// A "max.min.pack" version.
/// </summary>
public class Version
{
    public static readonly Version DEFUALT = new Version("0.0.0");

    public int max_version;
    public int min_version;
    public int pack_version;

    public Version(string version)
    {
        // With fewer than three parts the indexing below throws, and any parts past the third are
        // dropped. A non-numeric part throws from int.Parse.
        int[] numbers = ReadVersionArray(version);
        max_version = numbers[0];
        min_version = numbers[1];
        pack_version = numbers[2];
    }

    public void FillData(Version other)
    {
        max_version = other.max_version;
        min_version = other.min_version;
        pack_version = other.pack_version;
    }

    /// <summary>
    /// True when other is newer: compared by max, then min, then pack.
    /// </summary>
    public bool ContainAll(Version other)
    {
        // The first part that differs decides. Against this 1.2.9, other 1.3.0 gives true and
        // 1.1.9 gives false, while an equal version gives false.
        if (other.max_version != max_version)
            return other.max_version > max_version;
        if (other.min_version != min_version)
            return other.min_version > min_version;
        return other.pack_version > pack_version;
    }

    public override string ToString()
    {
        return string.Format("{0}.{1}.{2}", max_version, min_version, pack_version);
    }

    public static int ReadVersion(string version, int index)
    {
        return ReadVersionArray(version)[index];
    }

    public static int[] ReadVersionArray(string version)
    {
        return Array.ConvertAll(version.Trim().Split('.'), int.Parse);
    }
}
