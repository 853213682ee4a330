/*
 * Decides whether a file's Authenticode signature is valid and whether its signer matches a
 * reference: the running process's main executable for IsSignatureMatch, or a given simple name
 * for CheckSubjectNameOfSignature. Both load the signer certificate from the file with
 * X509Certificate2, then ask WinVerifyTrust, through the P/Invoke structures declared here,
 * whether the signature verifies and chains to a trusted root. Every failure, from a missing file
 * to an exception, yields false rather than throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace CSharpUtils.SignatureUtils
{
    public static class SignatureUtils
    {
        /// <summary>
        /// True only when the file exists, both certificates load, the file passes WinVerifyTrust,
        /// and the signers agree by serial number or else by simple name ignoring case; two
        /// certificates with different serial numbers but names differing only in letter case still
        /// match.
        /// </summary>
        public static bool IsSignatureMatch(string FilePath)
        {
            if (!File.Exists(FilePath))
            {
                return false;
            }
            using (X509Certificate2 EXEFileCertificate = GetCertificate(FilePath))
            using (X509Certificate2 CurrentProcessCertificate = GetCurrentProcessCertificate())
            {
                // A null from either GetCertificate call means no readable signer certificate;
                // short-circuiting means WinVerifyTrust runs only when both certificates loaded.
                if (CurrentProcessCertificate == null || EXEFileCertificate == null || !IsSignatureTrusted(FilePath))
                {
                    return false;
                }
                else if (CurrentProcessCertificate.SerialNumber == EXEFileCertificate.SerialNumber)
                {
                    return true;
                }
                else
                {
                    string CurrentProceessCertificateSubject =
                    CurrentProcessCertificate.GetNameInfo(X509NameType.SimpleName, false);
                    string EXECertificateSubject =
                    EXEFileCertificate.GetNameInfo(X509NameType.SimpleName, false);
                    return CurrentProceessCertificateSubject.Equals(EXECertificateSubject, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Action ID handed to WinVerifyTrust to select its generic Authenticode verification
        /// policy.
        /// </summary>
        static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Field order and types mirror the native structure, which is read by offset, so fields
        /// must not be reordered; cbStruct carries the marshalled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct WINTRUST_FILE_INFO
        {
            public int cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Laid out to match the native structure; fields left unset stay zero, and pFile points at
        /// the unmanaged WINTRUST_FILE_INFO block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct WINTRUST_DATA
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
        }

        [DllImport("wintrust.dll")]
        static extern int WinVerifyTrust(IntPtr hwnd, [In] ref Guid pgActionID, [In] ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// True only when the file's Authenticode signature matches its contents and chains to a
        /// trusted root. Where wintrust.dll is not there to ask, nothing is trusted.
        /// </summary>
        static bool IsSignatureTrusted(string FilePath)
        {
            // The path is copied to unmanaged UTF-16 memory because the file info structure holds
            // it only as a raw pointer.
            IntPtr PathText = Marshal.StringToHGlobalUni(FilePath);
            IntPtr FileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            try
            {
                Marshal.StructureToPtr(new WINTRUST_FILE_INFO { cbStruct = Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)), pcwszFilePath = PathText }, FileInfo, false);
                // No UI (2), no revocation check (0), a file (1).
                WINTRUST_DATA Data = new WINTRUST_DATA { cbStruct = Marshal.SizeOf(typeof(WINTRUST_DATA)), dwUIChoice = 2, dwUnionChoice = 1, pFile = FileInfo };
                Guid Action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
                // WinVerifyTrust returns zero only when the signature verifies; any other status
                // counts as untrusted.
                return WinVerifyTrust(IntPtr.Zero, ref Action, ref Data) == 0;
            }
            catch
            {
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(FileInfo);
                Marshal.FreeHGlobal(PathText);
            }
        }

        static X509Certificate2 GetCurrentProcessCertificate()
        {
            return GetCertificate(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// Loads the signer certificate embedded in the signed file; an unsigned or unreadable file
        /// throws, which becomes null here.
        /// </summary>
        static X509Certificate2 GetCertificate(string FilePath)
        {
            try
            {
                return new X509Certificate2(FilePath);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// True only when the signer certificate loads, the signature passes WinVerifyTrust and the
        /// simple name equals subject_name_to_compare_with ignoring case; an exception, such as
        /// loading an unsigned file, returns false.
        /// </summary>
        public static bool CheckSubjectNameOfSignature(string filePath, string subject_name_to_compare_with)
        {
            bool is_cert_subject_name_is_equal = false;
            try
            {
                using (X509Certificate2 cert = new X509Certificate2(filePath))
                {
                    if (cert != null && IsSignatureTrusted(filePath) && cert.GetNameInfo(X509NameType.SimpleName, false).Equals(subject_name_to_compare_with, StringComparison.OrdinalIgnoreCase))
                    {
                        is_cert_subject_name_is_equal = true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return is_cert_subject_name_is_equal;
        }
    }
}
