/*
 * HTTP helpers for calling the platform. CreateLinkString joins sorted key/value pairs into a
 * query-style string. PostTrans_Json posts a JSON body with an optional bearer token through
 * WebRequest and resends once after a WebException. Trans posts the same kind of request through
 * RestSharp and judges success by the HTTP status class. Both senders return a bool and put either
 * the response body or an error description into the ref response string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CYInterface_DZFP_LANVOVIO.Utils
{
    public class WebUtils
    {
        /// <summary>
        /// Accepts a server certificate only when no SSL policy errors were reported.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Produces key=value pairs joined by '&amp;' in the dictionary's key order, with no URL
        /// encoding. {b:2, a:1} gives "a=1&amp;b=2", and an empty dictionary gives an empty string.
        /// </summary>
        public static string CreateLinkString(SortedDictionary<string, string> dicArray)
        {
            StringBuilder prestr = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in dicArray)
            {
                prestr.Append(temp.Key + "=" + temp.Value + "&");
            }

            //去掉最後一個&字符
            int nLen = prestr.Length;
            // Drops the trailing '&' that the loop leaves.
            if (nLen > 0)
                prestr.Remove(nLen - 1, 1);

            return prestr.ToString();
        }

        public static bool PostTrans_Json(string url, string data, string token, ref string response)
        {
            try
            {
                Byte[] postBytes = Encoding.UTF8.GetBytes(data);
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    // ServerCertificateValidationCallback is process-wide, so setting it here
                    // affects every later HTTPS request in the process.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                }
                WebRequest request = WebRequest.Create(new Uri(url));

                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = postBytes.Length;
                // The timeout applies to each attempt, so with the resend a call can wait about
                // two minutes.
                request.Timeout = 60 * 1000; //1分钟超时
                if (!string.IsNullOrEmpty(token))
                    request.Headers.Add("Authorization", "bearer " + token);

                using (Stream reqStream = request.GetRequestStream())
                {
                    reqStream.Write(postBytes, 0, postBytes.Length);
                }

                using (WebResponse webResponse = request.GetResponse())
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    // The body is trimmed before it is returned.
                    string result = reader.ReadToEnd().Trim();
                    response = result;
                    return true;
                }

            }
            catch (WebException)
            {
                // Any WebException, which GetResponse also raises for HTTP error statuses,
                // triggers one identical resend. If that also fails, its message is returned with
                // a different prefix. Other exceptions on the first attempt are not retried.
                try
                {
                    Byte[] postBytes = Encoding.UTF8.GetBytes(data);
                    if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                    {
                        ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                    }
                    WebRequest request = WebRequest.Create(new Uri(url));

                    request.Method = "POST";
                    request.ContentType = "application/json";
                    request.ContentLength = postBytes.Length;
                    request.Timeout = 60 * 1000; //1分钟超时
                    if (!string.IsNullOrEmpty(token))
                        request.Headers.Add("Authorization", "bearer " + token);

                    using (Stream reqStream = request.GetRequestStream())
                    {
                        reqStream.Write(postBytes, 0, postBytes.Length);
                    }

                    using (WebResponse webResponse = request.GetResponse())
                    using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        string result = reader.ReadToEnd().Trim();
                        response = result;
                        return true;
                    }
                }
                catch (WebException wExx)
                {
                    response = "接口网络再次访问异常：" + wExx.Message;
                    return false;
                }
                catch (Exception exx)
                {
                    response = "接口再次访问异常：" + exx.Message;
                    return false;

                }
            }
            catch (Exception ex)
            {
                response = "接口访问异常：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Unlike PostTrans_Json, this method never retries and always sends an Authorization
        /// header, which is just "bearer " when token is empty.
        /// </summary>
        public static bool Trans(string url, string data, string token, ref string response)
        {
            try
            {
                var requestClient = new RestSharp.RestClient(url);
                var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                request.AddHeader("Accept", "application/json");
                request.AddHeader("charset", "utf-8");
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("authorization", "bearer " + token);
                request.AddParameter("undefined", data, RestSharp.ParameterType.RequestBody);
                var results = requestClient.Execute(request);
                response = results.Content;
                CommonService.LogHelper.Info("接口返回:" + results.StatusCode + "，数据" + response, "");
                // Integer division takes the status class, e.g. 404 / 100 = 4, so any status
                // outside 200–299 returns false. response still holds the body, so callers can
                // read the error payload.
                if ((int)results.StatusCode / 100 != 2)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Only an exception replaces response with error text.
                response = "获取发票二维码失败：" + ex.Message;
                CommonService.LogHelper.Info("接口返回异常:" + response, "");
                return false;
            }
        }
    }
}
