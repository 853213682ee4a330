namespace AdUtils
{
    using System;
    using System.IO;
    using static UnattendedMassDeploymentTool.Program;

    /// <summary>
    /// The AssistURSInstaller is not shipped with the worker. The server may supply a
    /// relative download_url (installation_arguments) and the worker downloads + unzips it
    /// over HTTPS before deploying.
    /// </summary>
    public static class InstallerUpgrader
    {
        private const string InstallerDirectoryName = "AssistURSInstaller";
        private const string InstallerZipName = "AssistURSInstaller.zip";
        private const string InstallerExeName = "VelraVex.exe";

        /// <summary>
        /// Ensures the installer is present under the worker's root, downloading
        /// AssistURSInstaller.zip from the optional download_url when it is not already
        /// present. Returns true when the installer is (or can be made) present.
        /// </summary>
        public static bool EnsureInstallerAvailable(string downloadUrl, string webServer)
        {
            try
            {
                var baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                var installerPath = Path.Combine(Path.Combine(baseDir, InstallerDirectoryName), InstallerExeName);

                // Installer already here (downloaded earlier, or shipped on disk).
                if (File.Exists(installerPath))
                {
                    Logger.Log.Info("InstallerUpgrader: installer already available, skipping download.");
                    return true;
                }

                if (string.IsNullOrWhiteSpace(downloadUrl))
                {
                    Logger.Log.Error("InstallerUpgrader: installer missing and no download_url supplied.");
                    return false;
                }

                if (string.IsNullOrWhiteSpace(webServer))
                {
                    Logger.Log.Error("InstallerUpgrader: installer missing and no web_server supplied to build download URL.");
                    return false;
                }

                // Relative download_url -> full URL on the server host over HTTPS.
                var fullUrl = $"https://{webServer}{downloadUrl}";

                var zipPath = Path.Combine(baseDir, InstallerZipName);

                var client = new CSharpUtils.HTTPClientUtils.HTTPClient.HttpClientWrapper();
                client.InitSession(CSharpUtils.HTTPClientUtils.HTTPClient.ClientType.DIRECT);
                if (!client.IsHttpClientInitialized())
                {
                    Logger.Log.Error($"InstallerUpgrader: HttpClientWrapper instance not initialized. Details: {client.getHttpExceptionMsgStr()}");
                    return false;
                }

                var httpStatus = 0;
                var dir = baseDir;
                var fileName = InstallerZipName;
                client.DownloadFile(fullUrl, ref httpStatus, IntPtr.Zero, ref dir, ref fileName);

                if (httpStatus != 200)
                {
                    Logger.Log.Error($"InstallerUpgrader: download failed, status_code={httpStatus}. Details: {client.getHttpExceptionMsgStr()}");
                    return false;
                }

                // Downloaded zip -> unzipped into AssistURSInstaller\ under the worker's root.
                using (var unzip = new CSharpUtils.Unzip(zipPath))
                {
                    unzip.ExtractToDirectory(baseDir);
                }

                var nowPresent = File.Exists(installerPath);
                Logger.Log.Info($"InstallerUpgrader: installer available after extract = {nowPresent}");
                return nowPresent;
            }
            catch (Exception localEx)
            {
                Logger.Log.Error($"InstallerUpgrader: exception - {localEx.Message}");
                return false;
            }
        }
    }
}
