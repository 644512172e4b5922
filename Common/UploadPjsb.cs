/*
 * Uploads each PjsbInfo through its own UploadService as soon as the constructor runs.
 * uploadResult becomes true once any single upload returns true and stays true; an empty list
 * leaves it false.
 */
using Common.Model;
using MelreMex.NetworkService;
using System.Collections.Generic;

namespace Common
{
    public class UploadPjsb
    {
        private List<PjsbInfo> pjsbInfos { get; set; }
        public bool uploadResult { get; set; }

        public UploadPjsb(List<PjsbInfo> pjsbInfos)
        {
            uploadResult = false;
            this.pjsbInfos = pjsbInfos;
            UploadFile();
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        private void UploadFile()
        {
            foreach (var item in pjsbInfos)
            {
                var uploadService = new UploadService();
                var fileUploaded = uploadService.UploadPjsbFile(item);
                if (!uploadResult)
                {
                    uploadResult = fileUploaded;
                }
            }
        }
    }
}
