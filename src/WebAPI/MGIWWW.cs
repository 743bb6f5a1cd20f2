/*
 * Provides two IMGIWWW HTTP transports with one polling contract. Construction starts the request,
 * IsDone is polled until it returns true, and only then are GetData, Failed, DescribeError and
 * ActualStatusCode meaningful. Both send GET when post_data is null and POST with a JSON body
 * otherwise, and both carry the token in a DORNEMEX-Bearer-Token header. CryptoWWW drives a native
 * library through request ids and a fixed response buffer; UnityWWW wraps UnityWebRequest and
 * disposes it on completion.
 */
using System;
using System.Security;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace WebAPI
{
    [SuppressUnmanagedCodeSecurity]
    class CryptoWWW : IMGIWWW
    {
        /// <summary>
        /// Negative codes that HTTPMakeRequest returns in place of a request id; any negative m_req
        /// is treated as a failed request.
        /// </summary>
        private enum HTTPMakeRequestError
        {
            HT_FAILED_TO_CREATE_CONNECTION    = -10000,
            HT_SUBSYSTEM_NOT_INITITALIZED     = -9999,
            HT_WORKER_BUSY                    = -9998,
            HT_WORKER_TERMINATED              = -9997,
            HT_REQUEST_TOO_LARGE              = -9996,
            HT_FAILED                         = -9995
        }

        private enum ResponseResult
        {
            RR_OK,
            RR_FAILED_CREATE_REQUEST,
            RR_FAILED_ADD_HEADER,
            RR_FAILED_SEND_REQUEST,
            RR_FAILED_GET_STATUS_CODE,
            RR_FAILED_GET_HEADERS,
            RR_FAILED_READ_BODY,
            RR_WORKER_TERMINATED,
            RR_PENDING,

            RR_FAILED_RESPONSE_TOO_LARGE,
            RR_INVALID_ARG
        }

        /// <summary>
        /// Sequential layout with a by-value array lets the native side fill the whole object in
        /// place. The managed buffer has the same 256 KiB length as SizeConst so the marshaled
        /// sizes agree, and data_size marks how much of it holds the body.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class HTTPResponse
        {
            public Int32   status_code;
            public Int32   hdr_status_code;
            public Int32   data_size;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (256 * 1024))]
            public Byte[]  data;

            public HTTPResponse()
            {
                this.status_code     = 0;
                this.hdr_status_code = 0;
                this.data_size       = 0;
                this.data            = new Byte[256 * 1024];
            }
        }

        [DllImport("crypto", EntryPoint = "HTTPStartup")]
        private static extern bool HTTPStartup();

        [DllImport("crypto", EntryPoint = "HTTPShutdown")]
        private static extern void HTTPShutdown();

        [DllImport("crypto", EntryPoint = "HTTPMakeRequest")]
        private static extern int HTTPMakeRequest([MarshalAs(UnmanagedType.LPStr)] string method, [MarshalAs(UnmanagedType.LPStr)] string uri, [MarshalAs(UnmanagedType.LPStr)] string post_data, [MarshalAs(UnmanagedType.LPStr)] string hdr1, [MarshalAs(UnmanagedType.LPStr)] string value1, [MarshalAs(UnmanagedType.LPStr)] string hdr2, [MarshalAs(UnmanagedType.LPStr)] string value2);

        [DllImport("crypto", EntryPoint = "HTTPConsumeResponse")]
        private static extern ResponseResult HTTPConsumeResponse(int request_id, [Out] HTTPResponse dst);

        /// <summary>
        /// Shared by every instance: HTTPStartup is called on each construction until it first
        /// succeeds, and never again after that.
        /// </summary>
        static bool g_once = false;
        int                 m_req;
        HTTPResponse        m_rsp;
        ResponseResult      m_rr;

        /// <summary>
        /// If startup fails, the constructor returns early with m_req at -1 and no response buffer.
        /// IsDone then reports done at once, Failed is true and DescribeError gives the startup
        /// message. A null token is still sent, as the literal value "invalid".
        /// </summary>
        public CryptoWWW(string uri, string post_data, string dornemex_token)
        {
            this.m_req = -1;
            this.m_rr = ResponseResult.RR_PENDING;

            if (!g_once)
            {
                if (!HTTPStartup())
                    return;

                g_once = true;
            }

            string method = (post_data == null) ? "GET" : "POST";

            this.m_req = HTTPMakeRequest(method, uri, post_data, "Content-Type", "application/json", "DORNEMEX-Bearer-Token", dornemex_token == null ? "invalid" : dornemex_token);
            this.m_rsp = new HTTPResponse();
            this.m_rr = ResponseResult.RR_PENDING;
        }

        bool IMGIWWW.IsDone()
        {
            if (this.m_req < 0)
                return true;

            // Each poll asks the native side to write into the same buffer; any result other than
            // RR_PENDING, success or failure, ends the wait.
            this.m_rr = HTTPConsumeResponse(this.m_req, this.m_rsp);

            return this.m_rr != ResponseResult.RR_PENDING;
        }
        
        string IMGIWWW.GetData()
        {
            return this.m_rr == ResponseResult.RR_OK
                    ? Encoding.UTF8.GetString(this.m_rsp.data, 0, this.m_rsp.data_size)
                    : "";
        }

        bool IMGIWWW.Failed()
        {
            return this.m_req < 0 || this.m_rr != ResponseResult.RR_OK;
        }

        bool IMGIWWW.TryAgainShortly()
        {
            // Only a busy worker at request time counts as retryable; every other failure does
            // not.
            return this.m_req == (int)HTTPMakeRequestError.HT_WORKER_BUSY;
        }

        string IMGIWWW.DescribeError()
        {
            return this.m_req < 0 ? "Failed to startup HTTP subsystem" : this.m_rr.ToString();
        }

        int IMGIWWW.ActualStatusCode()
        {
            return this.m_rr == ResponseResult.RR_OK ? this.m_rsp.hdr_status_code : 0;
        }
    }

    class UnityWWW : IMGIWWW
    {
        private UnityWebRequest m_request;
        private bool m_done;
        private string m_error;
        private string m_data;
        private int m_status = -1;

        public UnityWWW(string uri, string post_data, string dornemex_token)
        {
            UploadHandler uh;
            string method;

            if (post_data == null)
            {
                uh       = null;
                method   = "GET";
            }
            else
            {
                uh = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(post_data));
                uh.contentType = "application/json";
                method         = "POST";
            }

            DownloadHandler dh = new DownloadHandlerBuffer();
            m_request = new UnityWebRequest(uri, method, dh, uh);
            if (dornemex_token != null)
                m_request.SetRequestHeader("DORNEMEX-Bearer-Token", dornemex_token);

            // The timeout is in seconds, so a request still running after 15 seconds is aborted
            // and surfaces through the error path below.
            m_request.timeout = 15;
            m_request.SendWebRequest();
        }

        bool IMGIWWW.IsDone()
        {
            // The cached flag must be checked first because the first completed poll disposes the
            // request and sets it to null; later calls just return true and the stored results
            // stay readable.
            if (m_done)
                return true;

            if (!m_request.isDone)
                return false;

            m_done = true;

            // A transport error text takes precedence; otherwise an HTTP error status becomes a
            // message such as "HTTP Error 404". Data is kept only when neither applies, so GetData
            // returns null on failure.
            if (m_request.error != null)
                m_error = m_request.error;
            else if (m_request.isHttpError)
                m_error = "HTTP Error " + m_request.responseCode;

            if (m_error == null)
                m_data = m_request.downloadHandler.text;

            string s_status = m_request.GetResponseHeader("ACTUAL-STATUS-CODE");
            if (s_status != null)
            {
                // TryParse writes 0 on failure, so the value is reset to -1, matching the case
                // where the header is missing, and kept apart from a real code.
                if (!Int32.TryParse(s_status, out m_status))
                    m_status = -1;
            }

            m_request.Dispose();
            m_request = null;

            return true;
        }
        
        string IMGIWWW.GetData()
        {
            return m_data;
        }

        bool IMGIWWW.Failed()
        {
            return m_error != null;
        }

        bool IMGIWWW.TryAgainShortly()
        {
            return false;
        }

        string IMGIWWW.DescribeError()
        {
            return m_error != null ? m_error : "Success.";
        }

        int IMGIWWW.ActualStatusCode()
        {
            return m_status;
        }
    }
}
