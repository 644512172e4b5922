using MelreMex.Model;
using System;
using System.Collections.Generic;
namespace MelreMex.Sqlite {
    public interface ISoftwarePathStorage {
        bool Create(List<SoftwarePathInfo> paths);

        List<SoftwarePathInfo> GetSoftwarePaths();

        int Update(SoftwarePathInfo softwarePathInfo);

        /// <summary>
        /// Device ID and port come back together in one tuple, keyed by nsrsbh.
        /// </summary>
        Tuple<string, int> GetDeviceIDAndPort(string nsrsbh);

    }
}
