using System;
using System.Collections;
using System.IO;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Voice chat: records the microphone, uploads the recording as WAV, and downloads recordings by key.
/// </summary>
public static class Voice
{
    public static string VoiceUpload;
    public static string VoiceDownload;

    // VoiceWrap gives Lua the same rate as SamplingRate.
    const int SamplingRate = 8000;
    const int MaxRecordSeconds = 60;
    static AudioClip _record;

    public static void BeginRecord()
    {
        _record = Microphone.Start(null, false, MaxRecordSeconds, SamplingRate);
    }

    /// <summary>
    /// False when nothing is recording. Otherwise uploads what was recorded so far and calls back with
    /// the key that DownLoad takes, or nil when the upload failed.
    /// </summary>
    public static bool EndRecord(string group, string name, LuaFunction callback)
    {
        if (_record == null || !Microphone.IsRecording(null))
        {
            return false;
        }
        float[] samples = new float[Microphone.GetPosition(null)];
        Microphone.End(null);
        _record.GetData(samples, 0);
        _record = null;
        string url = string.Format("{0}?group={1}&name={2}", VoiceUpload, Uri.EscapeDataString(group), Uri.EscapeDataString(name));
        GameApplication.Instance.StartCoroutine(__Upload(url, EncodeWav(samples), callback));
        return true;
    }

    public static void CrealRecord()
    {
        if (_record != null)
        {
            Microphone.End(null);
            _record = null;
        }
    }

    public static void DownLoad(string key, LuaFunction callback)
    {
        GameApplication.Instance.StartCoroutine(__DownLoad(VoiceDownload + key, callback));
    }

    static IEnumerator __Upload(string url, byte[] wav, LuaFunction callback)
    {
        WWW request = new WWW(url, wav);
        yield return request;
        callback.Call(string.IsNullOrEmpty(request.error) ? request.text : null);
        callback.Dispose();
    }

    static IEnumerator __DownLoad(string url, LuaFunction callback)
    {
        WWW request = new WWW(url);
        yield return request;
        AudioClip clip = string.IsNullOrEmpty(request.error) ? request.GetAudioClip(false, false, AudioType.WAV) : null;
        callback.Call(clip);
        callback.Dispose();
    }

    // 16-bit PCM WAV, mono, at SamplingRate.
    internal static byte[] EncodeWav(float[] samples)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
        writer.Write(36 + samples.Length * 2);
        writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)1);
        writer.Write(SamplingRate);
        writer.Write(SamplingRate * 2);
        writer.Write((short)2);
        writer.Write((short)16);
        writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
        writer.Write(samples.Length * 2);
        foreach (float sample in samples)
        {
            writer.Write((short)(Math.Max(-1f, Math.Min(1f, sample)) * 32767));
        }
        writer.Flush();
        return stream.ToArray();
    }
}
