/*
 * Declares storage for PjsbInfo records and the saved path. It covers single and batch inserts,
 * deletion and lookup by image path, filtered paged queries, updates and upload counts.
 */
using Common.Model;
using System.Collections.Generic;

namespace MelreMex.Sqlite {
    public interface IPJSBStorage {
        int Create(PjsbInfo pjsbInfo);

        int CreateByList(List<PjsbInfo> pjsbInfos);

        int Delete(List<string> imagePaths);

        int Update(PjsbInfo pjsbInfo);

        List<PjsbInfo> GetAllIPjsbs(PjsbInfo pjsbInfo, int rownum, int pagenum);

        List<PjsbInfo> GetUploadPjsbs();

        List<PjsbInfo> GetPjsbsByImagePath(List<string> imagePaths);

        string GetPjsbPath();

        int SavePjsbPath(PjsbPathInfo pathInfo);

        UploadStatus GetUploadAndUnuploadCount(PjsbInfo pjsbInfo);
    }
}
