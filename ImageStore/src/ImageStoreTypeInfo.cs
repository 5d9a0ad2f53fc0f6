/*
 * Declares the store and fetch contracts that ImageStoreHandler implements, the filter and
 * folder-removed callbacks, and the image kinds that PathHelper turns into folder names.
 */
using System;
using System.Collections.Generic;
using ImageStore.DAO;

namespace ImageStore
{
    public interface I_StoreImages
    {
        string StoreImage(ImgTypeEnum imgType, string source, string identifier, DateTime time, byte[] image, string extension = ImageStoreHandler.DEFAULT_EXTENSION);
    }

    public interface I_FetchImages
    {
        bool GetImages(List<ImageData> lstImageData, string imgType, string source, string identifier, DateTime startTime, DateTime endTime, bool skipFirstImage, ImageFilterHandler imageFilterHandler = null);

        bool GetImages(List<ImageData> lstImageData, string[] imgTypes, string source, string identifier, DateTime startTime, DateTime endTime, bool skipFirstImage, ImageFilterHandler imageFilterHandler = null);

        bool GetImages(List<ImageData> lstImageData, string imgType, List<string> sources, string identifier, DateTime startTime, DateTime endTime, bool skipFirstImage, ImageFilterHandler imageFilterHandler = null);
    }

    /// <summary>
    /// Returns true to keep an image. It is called with the parsed metadata before the file bytes
    /// are read, so Image is still null.
    /// </summary>
    public delegate bool ImageFilterHandler(ImageData imgData);

    public enum ImgTypeEnum
    {
        OVERVIEW,
        CUTOUT,
        GENERIC
    }

    /// <summary>
    /// Receives the path of a folder that cleanup has just deleted.
    /// </summary>
    public delegate void OnImageDirectoryRemovedType(string directory);
}
