/*
 * Pairs a profile photo path with a picked media file from the Plugin.Media abstractions.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class FileUploadViewModel
    {
        public string ProfilePhotoFilePath { get; set; }
        public Plugin.Media.Abstractions.MediaFile UploadedFile { get; set; }
    }
}
