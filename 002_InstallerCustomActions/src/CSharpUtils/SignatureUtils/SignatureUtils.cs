using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace CSharpUtils.SignatureUtils
{
    public static class SignatureUtils
    {
        public static bool IsSignatureMatch(string FilePath)
        {
            if (!File.Exists(FilePath))
            {
                return false;
            }
            X509Certificate2 EXEFileCertificate = GetCertificate(FilePath);
            X509Certificate2 CurrentProcessCertificate = GetCurrentProcessCertificate();
            if (CurrentProcessCertificate == null || EXEFileCertificate == null)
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

        static X509Certificate2 GetCurrentProcessCertificate()
        {
            return GetCertificate(Process.GetCurrentProcess().MainModule.FileName);
        }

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

        public static bool CheckSubjectNameOfSignature(string filePath, string subject_name_to_compare_with)
        {
            bool is_cert_subject_name_is_equal = false;
            try
            {
                X509Certificate2 cert = new X509Certificate2(filePath);

                if (cert != null && cert.GetNameInfo(X509NameType.SimpleName, false).Equals(subject_name_to_compare_with, StringComparison.OrdinalIgnoreCase))
                {
                    is_cert_subject_name_is_equal = true;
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
