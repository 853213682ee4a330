/*
 * Posts one device action to a web server as JSON and reports whether the server answered with
 * status 200. DoSOMActionAPIPost copies the device id, action type and action from the shared
 * command data into an api_content body. It builds an https URL from the command data's server,
 * URI and key, and sends the body through HttpClientWrapper. A non-200 code or any exception is
 * logged and gives false.
 */
using System;
using CSharpUtils.HTTPClientUtils.HTTPClient;
using Newtonsoft.Json;
using static AdUtils.JsonHandler;

namespace UnattendedMassDeploymentTool
{
    internal class ADUtilsServerDataPostHandler
    {
        public static string LogsFileName = "SOMActionHttp";

        /// <summary>
        /// Request body; Newtonsoft serializes public fields, so these field names become the JSON
        /// keys exactly as written.
        /// </summary>
        public class api_content
        {
            public string device_id;
            public string action_type;
            public object action;
        }

        public static bool DoSOMActionAPIPost(common_api_data commandApiData)
        {
            bool res = false;

            try
            {
                string response = "NO response";
                // Starts at 1000 rather than 200, so the method reports success only if
                // SendRequestForPost writes 200 back through the ref parameter.
                int apiResponseCode = 1000;

                HttpClientWrapper httpClientWrapper = new HttpClientWrapper();
                api_content API_content = new api_content();
                API_content.device_id = commandApiData.device_id;
                API_content.action_type = commandApiData.action_type;
                API_content.action = commandApiData.action;

                string LogsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\EvdezaMeeting\\log\\" + LogsFileName;

                httpClientWrapper.InitSession(ClientType.DIRECT);

                // A failed initialization is only logged; the POST below is still attempted, and
                // its status code decides the result.
                if (!httpClientWrapper.IsHttpClientInitialized())
                {
                    Program.Logger.Log.Info(String.Format("instance not initialized. Details: {0}", httpClientWrapper.getHttpExceptionMsgStr()));
                }
                else
                {
                    Program.Logger.Log.Info("instance   created");
                }


                string URL = "https://" + commandApiData.web_server + commandApiData.uri + "?encapiKey=" + commandApiData.auth_key; //sent encapikey in URI
                // The body is api_content as indented JSON; the status code and response text come
                // back through the two ref parameters.
                httpClientWrapper.SendRequestForPost(URL, JsonConvert.SerializeObject(API_content, Formatting.Indented), ref apiResponseCode, ref response);

                Program.Logger.Log.Info("LogsFileName: " + LogsFilePath);
                Program.Logger.Log.Info(String.Format("apiResponseCode: {0}", apiResponseCode));
                if (apiResponseCode != 200)
                {
                    Program.Logger.Log.Error(String.Format("HTTP POST failed with status code: {0}. Details: {1}", apiResponseCode, httpClientWrapper.getHttpExceptionMsgStr()));
                }
                else
                {
                    res = true;
                }
            }
            catch (System.Exception err)
            {
                Program.Logger.Log.Error("exception occured " + err.Message);
            }
            return res;
        }
    }
}
