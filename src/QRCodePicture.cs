using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

/// <summary>
/// Share pictures: a QR code drawn onto a background picture.
/// </summary>
public static class QRCodePicture
{
    /// <summary>
    /// The QR code of content, black modules on white, at width by height.
    /// </summary>
    public static Texture2D GenerateQRcode(string content, int width, int height)
    {
        Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
        hints[EncodeHintType.CHARACTER_SET] = "UTF-8";
        BitMatrix matrix = new QRCodeWriter().encode(content, BarcodeFormat.QR_CODE, width, height, hints);
        Texture2D texture = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // The matrix counts rows from the top, the texture from the bottom.
                texture.SetPixel(x, height - 1 - y, matrix[x, y] ? Color.black : Color.white);
            }
        }
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Draws qr onto background with its lower-left corner at (x, y) and writes the result to path as PNG.
    /// </summary>
    public static void CombanitePicture(Texture2D background, Texture2D qr, int x, int y, string path)
    {
        for (int j = 0; j < qr.height; j++)
        {
            for (int i = 0; i < qr.width; i++)
            {
                background.SetPixel(x + i, y + j, qr.GetPixel(i, j));
            }
        }
        background.Apply();
        File.WriteAllBytes(path, background.EncodeToPNG());
    }

    /// <summary>
    /// Writes the share picture to path and calls back with path. Without refresh, a picture already at
    /// path is kept.
    /// </summary>
    public static void Take(string content, string backgroundPath, string path, LuaFunction callback, bool refresh)
    {
        if (refresh || !File.Exists(path))
        {
            Texture2D background = new Texture2D(2, 2);
            background.LoadImage(File.ReadAllBytes(backgroundPath));
            // The code is a third of the shorter side, centred, a twentieth of the height above the bottom.
            int size = Math.Min(background.width, background.height) / 3;
            Texture2D qr = GenerateQRcode(content, size, size);
            CombanitePicture(background, qr, (background.width - size) / 2, background.height / 20, path);
        }
        callback.Call(path);
        callback.Dispose();
    }
}
