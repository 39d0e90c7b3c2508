using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace GalneTor.Common.Http {
    /// <summary>
    /// HTTP 请求工具
    /// </summary>
    public class HttpUtil {
        /// <summary>
        /// POST data (JSON unless contentType says otherwise); the reply body, or null when no reply came.
        /// </summary>
        public static string Post(string url, string data, string contentType, Dictionary<string, string> headers) {
            return Send("POST", url, data, contentType ?? "application/json", headers, null);
        }

        /// <summary>
        /// GET; the referer goes through HttpWebRequest.Referer, which the header collection refuses.
        /// </summary>
        public static string Get(string url, Dictionary<string, string> headers, string referer = null) {
            return Send("GET", url, null, null, headers, referer);
        }

        private static string Send(string method, string url, string data, string contentType, Dictionary<string, string> headers, string referer) {
            try {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Timeout = 15000;
                request.Referer = referer;
                if (headers != null) {
                    foreach (var header in headers) {
                        request.Headers[header.Key] = header.Value;
                    }
                }
                if (data != null) {
                    byte[] bytes = Encoding.UTF8.GetBytes(data);
                    request.ContentType = contentType + "; charset=utf-8";
                    using (Stream stream = request.GetRequestStream()) {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                using (WebResponse response = request.GetResponse()) {
                    return Read(response);
                }
            } catch (WebException ex) when (ex.Response != null) {
                // 服务端返回了错误状态，其内容（如登录错误）仍交给调用方
                using (WebResponse response = ex.Response) {
                    return Read(response);
                }
            } catch (Exception) {
                return null;
            }
        }

        private static string Read(WebResponse response) {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8)) {
                return reader.ReadToEnd();
            }
        }
    }
}
