/*
 * Describes one file to upload: its name, path and suffix, plus several identifiers and flags, all
 * kept as strings.
 */
namespace Common.Model
{
    public class UploadFileInfo
    {
        public string name { get; set; }
        public string mkPath { get; set; }
        public string ztZtxxId { get; set; }       
        public string khKhxxId { get; set; }
        public string suffix { get; set; }
        public string stlx { get; set; }
        public string isSlt { get; set; }
        public string zjZjxxId { get; set; }
    }
}
