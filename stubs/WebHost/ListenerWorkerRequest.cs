// Stands in for Mono's xsp4 web server: hands one HttpListener request to the ASP.NET runtime and writes its response back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    internal class ListenerWorkerRequest : HttpWorkerRequest
    {
        private readonly HttpListenerContext _context;
        private readonly HttpListenerRequest _request;
        private readonly HttpListenerResponse _response;
        private readonly string _appPath;
        private readonly string _appPathTranslated;
        private bool _headersSent;

        public ListenerWorkerRequest(HttpListenerContext context)
        {
            _context = context;
            _request = context.Request;
            _response = context.Response;
            // One request a connection: the listener drops idle connections, and a client reusing one would wait forever.
            _response.KeepAlive = false;
            _appPath = HttpRuntime.AppDomainAppVirtualPath;
            _appPathTranslated = HttpRuntime.AppDomainAppPath;
        }

        public override string GetUriPath()
        {
            return _request.Url.AbsolutePath;
        }

        public override string GetQueryString()
        {
            string query = _request.Url.Query;
            return query.StartsWith("?") ? query.Substring(1) : query;
        }

        public override string GetRawUrl()
        {
            return _request.RawUrl;
        }

        public override string GetHttpVerbName()
        {
            return _request.HttpMethod;
        }

        public override string GetHttpVersion()
        {
            return "HTTP/" + _request.ProtocolVersion;
        }

        public override string GetRemoteAddress()
        {
            return _request.RemoteEndPoint.Address.ToString();
        }

        public override int GetRemotePort()
        {
            return _request.RemoteEndPoint.Port;
        }

        public override string GetLocalAddress()
        {
            return _request.LocalEndPoint.Address.ToString();
        }

        public override int GetLocalPort()
        {
            return _request.LocalEndPoint.Port;
        }

        public override string GetServerName()
        {
            return _request.Url.Host;
        }

        public override string GetProtocol()
        {
            return _request.Url.Scheme;
        }

        public override string GetAppPath()
        {
            return _appPath;
        }

        public override string GetAppPathTranslated()
        {
            return _appPathTranslated;
        }

        public override string GetFilePath()
        {
            return GetUriPath();
        }

        public override string GetFilePathTranslated()
        {
            return MapPath(GetFilePath());
        }

        public override string GetPathInfo()
        {
            return string.Empty;
        }

        public override string MapPath(string virtualPath)
        {
            string relative = virtualPath.StartsWith(_appPath, StringComparison.Ordinal) ? virtualPath.Substring(_appPath.Length) : virtualPath;
            return Path.Combine(_appPathTranslated, relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public override string GetKnownRequestHeader(int index)
        {
            return _request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return _request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (string name in _request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                {
                    headers.Add(new[] { name, _request.Headers[name] });
                }
            }
            return headers.ToArray();
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return null;
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return false;
        }

        public override int ReadEntityBody(byte[] buffer, int size)
        {
            return _request.InputStream.Read(buffer, 0, size);
        }

        public override int ReadEntityBody(byte[] buffer, int offset, int size)
        {
            return _request.InputStream.Read(buffer, offset, size);
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            _response.StatusCode = statusCode;
            _response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        /// <summary>The listener sets the framing headers itself from the length or chunking chosen here.</summary>
        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (_headersSent)
            {
                return;
            }
            if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
            {
                long length;
                if (long.TryParse(value, out length))
                {
                    _response.ContentLength64 = length;
                }
                return;
            }
            if (string.Equals(name, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Connection", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Keep-Alive", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (string.Equals(name, "Content-Encoding", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(value))
            {
                return;
            }
            _response.AddHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            _headersSent = true;
            if (length > 0)
            {
                _response.OutputStream.Write(data, 0, length);
            }
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                SendResponseFromStream(file, offset, length);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            throw new NotSupportedException();
        }

        public override void FlushResponse(bool finalFlush)
        {
            _headersSent = true;
            _response.OutputStream.Flush();
        }

        public override void EndOfRequest()
        {
            try
            {
                _response.OutputStream.Close();
                _response.Close();
            }
            catch (HttpListenerException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public override string GetServerVariable(string name)
        {
            switch (name)
            {
                case "HTTPS":
                    return _request.IsSecureConnection ? "on" : "off";
                case "SERVER_SOFTWARE":
                    return "WebHost";
                default:
                    return null;
            }
        }

        private void SendResponseFromStream(Stream stream, long offset, long length)
        {
            _headersSent = true;
            stream.Seek(offset, SeekOrigin.Begin);
            byte[] buffer = new byte[0x10000];
            long left = length < 0 ? long.MaxValue : length;
            int read;
            while (left > 0 && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
            {
                _response.OutputStream.Write(buffer, 0, read);
                left -= read;
            }
        }
    }
}
