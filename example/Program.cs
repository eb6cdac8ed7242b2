/*
 * Reads the ZPL file given as the only argument, has ZplConverter turn it into labels and saves
 * each label's image as a PNG beside that file, numbered from 1. It returns 0 on success, 2 on a
 * wrong argument count and 1 when reading, converting or saving throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using WELVOBEX.ZPL;

/// <summary>
/// Converts the .zpl file named on the command line into one PNG per label next to it.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Example.exe label.zpl");
            return 2;
        }
        string path = Path.GetFullPath(args[0]);
        ZplConverter.Information.ImageFolder = Path.GetDirectoryName(path);
        try
        {
            List<ResultConverted> labels = ZplConverter.Convert(File.ReadAllText(path));
            for (int i = 0; i < labels.Count; i++)
            {
                // Removing the extension and appending the index means that for C:\labels\a.zpl
                // the second label goes to C:\labels\a-2.png.
                string png = Path.ChangeExtension(path, null) + "-" + (i + 1) + ".png";
                labels[i].Image.Save(png, ImageFormat.Png);
                labels[i].Dispose();
                Console.WriteLine(png);
            }
            Console.WriteLine(labels.Count + " label(s) converted");
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("The converter threw " + e.GetType().FullName + ": " + e.Message);
            return 1;
        }
    }
}
