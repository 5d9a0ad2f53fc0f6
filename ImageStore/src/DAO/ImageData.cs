/*
 * Holds one image's bytes together with its type name, source, identifier, time and file
 * extension; ImageDataComparer orders such records by Time, earliest first.
 */
using System;
using System.Collections.Generic;

namespace ImageStore.DAO
{
    public class ImageData
    {
        public string ImgType { get; set; }
        public string Source { get; set; }
        public string Identifier { get; set; }
        public DateTime Time { get; set; }
        public byte[] Image { get; set; }
        public string Extension { get; set; }

        public ImageData(){}
    }

    public class ImageDataComparer : IComparer<ImageData>
    {
        public int Compare(ImageData x, ImageData y)
        {
            return x.Time.CompareTo(y.Time);
        }
    }
}
