/*
 * Holds four upload counters, and IPJSBStorage.GetUploadAndUnuploadCount returns it.
 */
namespace Common.Model
{
    public class UploadStatus
    {

        public int Pending { get; set; }
        public int Success { get; set; }
        public int Failed { get; set; }
        public int Ongoing { get; set; }
    }
}
