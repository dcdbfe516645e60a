/*
 * Wraps one JSON web API call made with HttpWebRequest, plus helpers that download a file or a
 * string. A subclass supplies the URL, extra headers and an Input object. Execute turns Input's
 * public properties into a JSON body for POST, sends it, parses the reply into Result, copies
 * matching keys back onto Output, and leaves either the HTTP status or a WebApiErrors code in
 * ResultCode. A 401 may be retried once if the subclass agrees, and other failures may close the
 * host's connection group and retry once. The _isRetrying flag links these nested calls so
 * OnCallCompleted runs only after the outermost Execute.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace DortaZa
{
    /// <summary>
    /// TI and TO are only the types that In and Out cast Input and Output to; the serializing and
    /// mapping code works on the runtime types of those objects through reflection.
    /// </summary>
    public class WebApiBase<TI, TO>
    {
        private readonly string _apiName;
        private readonly string _apiUrl;
        /// <summary>
        /// Set while Execute calls itself for a retry; it blocks a second auth retry and keeps
        /// nested calls from running OnCallCompleted.
        /// </summary>
        private bool _isRetrying;
        /// <summary>
        /// Parsed body of the last successful response, or an empty object when that body was empty
        /// or "true".
        /// </summary>
        private JsonValue _result;
        /// <summary>
        /// Holds an HTTP status code after a response, or a WebApiErrors value when the call failed
        /// before or while handling one.
        /// </summary>
        private int _resultCode;
        private WebApiRequestMethod _method;
        /// <summary>
        /// Object whose public properties become the JSON request body; when null the body is
        /// {"input":"empty"}.
        /// </summary>
        private object _input;
        /// <summary>
        /// Object that MapResultToOutput fills in; when null the response is still parsed into
        /// Result but nothing is mapped.
        /// </summary>
        private object _output;

        protected string ApiName
        {
            get {
                return _apiName;
            }
        }

        protected string ApiUrl
        {
            get {
                return _apiUrl;
            }
        }

        public JsonValue Result
        {
            get {
                return _result;
            }
            set {
                _result = value;
            }
        }

        public int ResultCode
        {
            get {
                return _resultCode;
            }
            set {
                _resultCode = value;
            }
        }

        public WebApiRequestMethod Method
        {
            get {
                return _method;
            }
            set {
                _method = value;
            }
        }

        protected object Input
        {
            get {
                return _input;
            }
            set {
                _input = value;
            }
        }

        protected object Output
        {
            get {
                return _output;
            }
            set {
                _output = value;
            }
        }

        /// <summary>
        /// Casts the untyped Input, so an Input of another type throws InvalidCastException when
        /// read here rather than when it is set.
        /// </summary>
        public TI In
        {
            get { return (TI)Input; }
        }

        public TO Out
        {
            get { return (TO)Output; }
        }

        /// <summary>
        /// Leaves _apiUrl null; Method starts as Post, so Execute sends a JSON body unless a caller
        /// switches to Get.
        /// </summary>
        public WebApiBase(string apiName)
        {
            _apiName = apiName;
            _isRetrying = false;
            Method = WebApiRequestMethod.Post;
        }

        public WebApiBase(string apiName, string apiUrl)
        {
            _apiName = apiName;
            _apiUrl = apiUrl;
            _isRetrying = false;
            Method = WebApiRequestMethod.Post;
        }

        /// <summary>
        /// Writes one JSON member per public property of Input, keyed by the property name in lower
        /// case, so a property UserId with value 7 becomes "userid":7. Only int, string, bool,
        /// float, double and long properties are written, and properties of any other type are
        /// skipped without error. Two properties whose names differ only in case map to the same
        /// key. Subclasses may override this to build the body by hand, and Execute calls it only
        /// for POST.
        /// </summary>
        public virtual void OnPrepareJsonInput(JsonObject jo)
        {
            // A null Input and a type with no public properties both produce the same placeholder
            // body.
            if(Input == null) {
                jo.Add("input", JsonValue.CreateStringValue("empty"));
                return;
            }
            var properties = Input.GetType().GetProperties();
            if(properties == null || properties.Length == 0) {
                jo.Add("input", JsonValue.CreateStringValue("empty"));
                return;
            }
            foreach(var prop in properties) {
                if(prop.PropertyType == typeof(int)) {
                    jo.Add(prop.Name.ToLower(), JsonValue.CreateNumberValue((Int32)prop.GetValue(Input)));
                } else if(prop.PropertyType == typeof(String)) {
                    jo.Add(prop.Name.ToLower(), JsonValue.CreateStringValue((String)prop.GetValue(Input)));
                } else if(prop.PropertyType == typeof(bool)) {
                    jo.Add(prop.Name.ToLower(), JsonValue.CreateBooleanValue((Boolean)prop.GetValue(Input)));
                } else if(prop.PropertyType == typeof(float)) {
                    jo.Add(prop.Name.ToLower(), JsonValue.CreateNumberValue((float)prop.GetValue(Input)));
                } else if(prop.PropertyType == typeof(double)) {
                    jo.Add(prop.Name.ToLower(), JsonValue.CreateNumberValue((double)prop.GetValue(Input)));
                } else if(prop.PropertyType == typeof(long)) {
                    jo.Add(prop.Name.ToLower(), JsonValue.CreateNumberValue((long)prop.GetValue(Input)));
                }
            }
        }

        /// <summary>
        /// Reverse of OnPrepareJsonInput: for each public property of Output of the same six types,
        /// it looks up the lower-cased name in Result. For numeric and bool properties, a missing
        /// or unconvertible value leaves the property unchanged. String properties are always
        /// assigned whatever AsString returns. Float and long properties take AsNumber's value
        /// through a cast, so a fractional value loses its fraction for long. Any exception here is
        /// caught by Execute and reported as WEBAPI_ERROR_PROCESS_RESPONSE.
        /// </summary>
        private void MapResultToOutput()
        {
            if(Output != null && Result != null) {
                var properties = Output.GetType().GetProperties();
                if(properties != null && properties.Length != 0) {
                    foreach(var prop in properties) {
                        if(prop.PropertyType == typeof(int)) {
                            var ival = JsonExtensions.AsInteger(JsonExtensions.Get(Result, prop.Name.ToLower()));
                            if(ival.HasValue)
                                prop.SetValue(Output, (Int32)ival.Value);
                        } else if(prop.PropertyType == typeof(String)) {
                            prop.SetValue(Output, JsonExtensions.AsString(JsonExtensions.Get(Result, prop.Name.ToLower())));
                        } else if(prop.PropertyType == typeof(bool)) {
                            var bval = JsonExtensions.AsBool(JsonExtensions.Get(Result, prop.Name.ToLower()));
                            if(bval.HasValue)
                                prop.SetValue(Output, bval.Value);
                        } else if(prop.PropertyType == typeof(float)) {
                            var dval = JsonExtensions.AsNumber(JsonExtensions.Get(Result, prop.Name.ToLower()));
                            if(dval.HasValue)
                                prop.SetValue(Output, (float)dval.Value);
                        } else if(prop.PropertyType == typeof(double)) {
                            var dval = JsonExtensions.AsNumber(JsonExtensions.Get(Result, prop.Name.ToLower()));
                            if(dval.HasValue)
                                prop.SetValue(Output, dval.Value);
                        } else if(prop.PropertyType == typeof(long)) {
                            var dval = JsonExtensions.AsNumber(JsonExtensions.Get(Result, prop.Name.ToLower()));
                            if(dval.HasValue)
                                prop.SetValue(Output, (long)dval.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses must override this. With the empty default, new Uri in Execute throws and the
        /// call ends with WEBAPI_ERROR_UNKNOWN without touching the network.
        /// </summary>
        public virtual string GetApiUrl()
        {
            return string.Empty;
        }

        /// <summary>
        /// Called after the header collection is cleared and Content-Type is set, and before the
        /// fixed Cache-Control and Accept-Encoding headers are added.
        /// </summary>
        public virtual void OnPreparingRequestHeader(WebHeaderCollection headers)
        {
        }

        /// <summary>
        /// Consulted only when a 401 arrives outside a retry. Returning true makes Execute repeat
        /// the whole request once, so an override should refresh whatever credentials
        /// OnPreparingRequestHeader sends.
        /// </summary>
        public virtual bool ShouldRetryOnAuthFailure()
        {
            return false;
        }

        /// <summary>
        /// Runs once per top-level Execute after ResultCode is final, including after failures;
        /// nested retry calls skip it.
        /// </summary>
        public virtual void OnCallCompleted()
        {
        }
        /// <summary>
        /// Runs the blocking Execute on a thread-pool thread, then reads ResultCode, which Execute
        /// has set by the time the task finishes.
        /// </summary>
        public async Task<int> ExecuteAsync(HttpWebRequest wr = null, bool resetConnectionOnError = true, int reqTimeoutInSec = 45)
        {
            await Task.Run(() => Execute(wr, resetConnectionOnError, reqTimeoutInSec));
            return this.ResultCode;
        }

        /// <summary>
        /// Builds and sends one request and returns ResultCode. The host name serves as the
        /// connection group name, so a reset closes only this host's pooled connections. Exceptions
        /// raised while building, sending or reading the request end as a status or WebApiErrors
        /// code rather than propagating. At most two nested calls follow a failure: one auth retry,
        /// and one connection reset retry either inside or outside it. The reset retry is made with
        /// resetConnectionOnError false so it cannot reset again.
        /// </summary>
        public int Execute(HttpWebRequest wr = null, bool resetConnectionOnError = true, int reqTimeoutInSec = 45)
        {
            Uri connectionUri = null;
            var servicePointKey = string.Empty;
            try {
                connectionUri = new Uri(GetApiUrl());
                servicePointKey = connectionUri.Host;
                var webRequest = (HttpWebRequest)WebRequest.Create(connectionUri);
                if(wr != null)
                    wr = webRequest;
                webRequest.ConnectionGroupName = servicePointKey;
                // Only POST and GET are produced; any other WebApiRequestMethod value is sent as
                // GET.
                webRequest.Method = Method == WebApiRequestMethod.Post ? "POST" : "GET";
                // Clearing comes first, so ContentType, the subclass's headers and the two fixed
                // headers are all set on an empty collection.
                webRequest.Headers.Clear();
                webRequest.ContentType = "application/json";
                OnPreparingRequestHeader(webRequest.Headers);
                webRequest.Headers.Add("Cache-Control", "no-cache");
                webRequest.Headers.Add("Accept-Encoding", "no-cache");
                webRequest.KeepAlive = true;
                webRequest.Proxy = null;
                webRequest.ServicePoint.Expect100Continue = false;
                webRequest.ServicePoint.UseNagleAlgorithm = false;
                webRequest.ServicePoint.ConnectionLimit = 5;
                webRequest.ReadWriteTimeout = 60000;
                // With the default of 45 seconds this is 45000 ms. The connection reset retry
                // passes 15, giving 15000 ms, while ReadWriteTimeout stays at 60000 ms.
                webRequest.Timeout = reqTimeoutInSec * 1000;
                if(Method == WebApiRequestMethod.Post) {
                    var asJson = new JsonObject();
                    OnPrepareJsonInput(asJson);
                    var jsonStr = asJson.Stringify();
                    // ContentLength must be the UTF-8 byte count rather than the string length,
                    // since non-ASCII characters take more than one byte.
                    var data = System.Text.Encoding.UTF8.GetBytes(jsonStr);
                    webRequest.ContentLength = data.Length;
                    var fSize = data.Length;
                    using(var stream = webRequest.GetRequestStream()) {
                        int writed = 0, writeSize = 0;
                        // Writes the body in chunks of at most 1020 bytes, flushing after each; a
                        // 2500-byte body goes out as 1020, 1020 and 460 bytes.
                        do {
                            if(fSize - writed >= 1020) {
                                writeSize = 1020;
                            } else {
                                writeSize = fSize - writed;
                            }
                            stream.Write(data, writed, writeSize);
                            stream.Flush();
                            writed += writeSize;
                        } while(writed < fSize);
                    }
                }

                // GetResponse throws WebException for error statuses, so this block only sees
                // successful responses and the catch below handles the rest.
                using(var resp = (HttpWebResponse)webRequest.GetResponse()) {
                    ResultCode = (int)resp.StatusCode;
                    var s = string.Empty;
                    using(var stream = resp.GetResponseStream()) {
                        if(stream != null) {
                            using(var sr = new StreamReader(stream)) {
                                s = sr.ReadToEnd();
                            }
                        }
                    }
                    // A body of "true" in any letter case, or an empty body, becomes an empty
                    // object, so mapping finds no keys and Output keeps its values. Any other body
                    // is handed to JsonValue.Parse as it is.
                    Result = (s.ToLower() == "true" || string.IsNullOrEmpty(s)) ? JsonValue.Parse("{}") : JsonValue.Parse(s);
                    try {
                        MapResultToOutput();
                    } catch(Exception) {
                        // Replaces the HTTP status, so callers can tell a mapping failure from a
                        // successful call only through this code.
                        ResultCode = (int)WebApiErrors.WEBAPI_ERROR_PROCESS_RESPONSE;
                    }
                }
            } catch(System.Net.WebException web) {
                var errResp = web.Response as HttpWebResponse;
                var se = web.InnerException as System.Net.Sockets.SocketException;
                // Socket error 10061 is mapped straight to WEBAPI_SERVER_NOT_FOUND, with no retry
                // and no connection reset.
                if(se != null && se.ErrorCode == 10061) {
                    ResultCode = (int)WebApiErrors.WEBAPI_SERVER_NOT_FOUND;
                } else if(!_isRetrying && errResp != null && (int)errResp.StatusCode == 401) {
                    // When the subclass declines, the caller sees the 401.
                    if(ShouldRetryOnAuthFailure()) {
                        // Set before the nested call so that call cannot start another auth retry
                        // and skips OnCallCompleted; its ResultCode becomes this call's result.
                        _isRetrying = true;
                        Execute(wr, resetConnectionOnError, reqTimeoutInSec);
                        _isRetrying = false;
                    } else {
                        ResultCode = 401;
                    }
                } else {
                    // Takes the reset path when there is no HTTP response at all, or when the
                    // status is anything but 404, 403 or 401. For example, a 503 closes the host's
                    // connection group and repeats the request, while a 404 falls through and
                    // reports 404.
                    if(resetConnectionOnError && (errResp == null || ((int)errResp.StatusCode != 404 && (int)errResp.StatusCode != 403 && (int)errResp.StatusCode != 401))) {
                        try {
                            // The try keeps a failed service point lookup or close from stopping
                            // the retry that follows.
                            var sp = System.Net.ServicePointManager.FindServicePoint(connectionUri);
                            if(sp != null)
                                sp.CloseConnectionGroup(servicePointKey);
                        } catch(Exception) {
                        }
                        // The flag is restored, not cleared, so inside an auth retry the outer call
                        // alone runs OnCallCompleted.
                        var wasRetrying = _isRetrying;
                        _isRetrying = true;
                        // The retry uses resetConnectionOnError false and a 15-second timeout, so
                        // a second failure lands in the else branch below and reports its own
                        // code.
                        Execute(wr, false, 15);
                        _isRetrying = wasRetrying;
                    } else {
                        if(web.Response != null) {
                            // RequestCanceled is checked only when a response object exists; a
                            // cancellation without one reports WEBAPI_ERROR_WEBEXCEPTION.
                            if(web.Status == WebExceptionStatus.RequestCanceled) {
                                ResultCode = (int)WebApiErrors.WEBAPI_ERROR_REQUEST_CANCELED;
                            } else {
                                ResultCode = errResp != null ? (int)errResp.StatusCode : (int)WebApiErrors.WEBAPI_ERROR_WEBEXCEPTION;
                            }
                        } else {
                            ResultCode = (int)WebApiErrors.WEBAPI_ERROR_WEBEXCEPTION;
                        }
                    }
                }
            } catch(Exception) {
                ResultCode = (int)WebApiErrors.WEBAPI_ERROR_UNKNOWN;
            }
            // Skipped during a nested retry; the call that started the retry reaches this line
            // afterward and fires the hook once.
            if(!_isRetrying)
                OnCallCompleted();
            return ResultCode;
        }

        /// <summary>
        /// Passes neither resetConnectionOnError nor fileChksm, so downloads started here take the
        /// defaults: no retry and no checksum check.
        /// </summary>
        public async Task<int> DownloadFileAsync(string url, string filePath, string transferId = "", FileTransferProgressIndicator progressHandler = null, HttpWebRequest wr = null)
        {
            return await Task.Run(() => DownloadFile(url, filePath, transferId, progressHandler, wr));
        }

        /// <summary>
        /// Streams url into filePath + ".pending" and renames it to filePath only after the length
        /// and optional checksum checks pass, so a partial download never replaces an existing
        /// file. Returns the HTTP status when a response arrives, or a WebApiErrors code on a
        /// failed check or an exception. When resetConnectionOnError is true, a network failure or
        /// a status other than 404, 401, 500 or 403 repeats the download once with the flag false.
        /// No connection group is closed here.
        /// </summary>
        public int DownloadFile(string url, string filePath, string transferId = "", FileTransferProgressIndicator progressHandler = null, HttpWebRequest wr = null, bool resetConnectionOnError = false, string fileChksm = "")
        {
            // A newly created folder is also passed to
            // FileUtils.PreventFolderFromAppearingInGallery; an existing folder is left as it is.
            if(!Directory.Exists(Path.GetDirectoryName(filePath))) {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                FileUtils.PreventFolderFromAppearingInGallery(Path.GetDirectoryName(filePath));
            }
            var tmpPath = filePath + ".pending";
            try {
                var servicePointKey = new Uri(url).Host;
                var webRequest = (HttpWebRequest)WebRequest.Create(url);
                if(wr != null)
                    wr = webRequest;
                if(webRequest != null) {
                    webRequest.ConnectionGroupName = servicePointKey;
                    webRequest.Headers.Add("Cache-Control", "no-cache");
                    webRequest.Headers.Add("Accept-Encoding", "no-cache");
                    webRequest.KeepAlive = true;
                    webRequest.Proxy = null;
                    webRequest.ReadWriteTimeout = 60000;
                    webRequest.Timeout = 60000;
                    webRequest.ServicePoint.ConnectionLimit = 5;

                    using(var response = webRequest.GetResponse()) {
                        if(response != null) {
                            long contentLength = response.ContentLength;
                            using(var resStream = response.GetResponseStream()) {
                                resStream.ReadTimeout = 20000;
                                using(FileStream outStream = System.IO.File.Create(tmpPath)) {
                                    var bytesBufferSize = 4096;
                                    var buffer = new byte[bytesBufferSize];
                                    int bytesRead = 0;
                                    int totalRead = 0;
                                    int percentage = 0;
                                    // Starting five seconds in the past makes the first chunk
                                    // report progress at once; after that, reports come at most
                                    // once per second.
                                    DateTime pbInvokeTime = DateTime.Now.AddSeconds(-5);
                                    do {
                                        // The final Read returns 0, which writes nothing and ends
                                        // the loop.
                                        bytesRead = resStream.Read(buffer, 0, buffer.Length);
                                        outStream.Write(buffer, 0, bytesRead);
                                        totalRead += bytesRead;
                                        if(progressHandler != null && contentLength > 0) {
                                            var now = DateTime.Now;
                                            if(now.Subtract(pbInvokeTime).TotalSeconds >= 1) {
                                                // 100L widens the product to long so large files
                                                // don't overflow int: 30,000,000 bytes read times
                                                // 100 is 3,000,000,000, above int's maximum. With
                                                // 2000 of 8000 bytes read, the result is 25.
                                                percentage = (int)((100L * totalRead) / contentLength);
                                                progressHandler.Invoke(transferId, percentage);
                                                pbInvokeTime = now;
                                            }
                                        }
                                    } while(bytesRead > 0);
                                    outStream.Flush();
                                    outStream.Close();
                                    // ContentLength is -1 when the server sends no length, and
                                    // that case skips the size check.
                                    if(contentLength > 0 && totalRead != contentLength) {
                                        System.IO.File.Delete(tmpPath);
                                        return (int)WebApiErrors.WEBAPI_ERROR_WEBEXCEPTION;
                                    }
                                }
                                // Checked only when fileChksm is given, as an exact string
                                // comparison with what FileUtils.GetFileChecksum returns.
                                if(!string.IsNullOrEmpty(fileChksm) && FileUtils.GetFileChecksum(tmpPath) != fileChksm) {
                                    System.IO.File.Delete(tmpPath);
                                    return (int)WebApiErrors.WEBAPI_ERROR_RESPONSE_DATA_CORRUPTED;
                                }
                                // Deleting first lets File.Move succeed, since Move does not
                                // overwrite an existing destination.
                                if(System.IO.File.Exists(filePath)) {
                                    System.IO.File.Delete(filePath);
                                }
                                System.IO.File.Move(tmpPath, filePath);
                            }
                        }
                        // The file has already been moved into place by now, so any status other
                        // than 200 removes the final file, not the temporary one.
                        if((int)((response as HttpWebResponse).StatusCode) != 200) {
                            System.IO.File.Delete(filePath);
                        }
                        return (int)((response as HttpWebResponse).StatusCode);
                    }
                }
            } catch(System.Net.WebException web) {
                // A network failure leaves no ".pending" part behind, and an earlier copy at
                // filePath stays.
                System.IO.File.Delete(tmpPath);
                // With resetConnectionOnError false and no response, none of these branches
                // returns, and the method reports WEBAPI_ERROR_UNKNOWN.
                if(web.Response == null && resetConnectionOnError) {
                    return DownloadFile(url, filePath, transferId, progressHandler, wr, false, fileChksm);
                } else {
                    var errResp = web.Response as HttpWebResponse;
                    if(errResp != null) {
                        if(resetConnectionOnError && (int)errResp.StatusCode != 404 && (int)errResp.StatusCode != 401 && (int)errResp.StatusCode != 500 && (int)errResp.StatusCode != 403) {
                            return DownloadFile(url, filePath, transferId, progressHandler, wr, false, fileChksm);
                        } else {
                            return (int)errResp.StatusCode;
                        }
                    } else if(resetConnectionOnError) {
                        return DownloadFile(url, filePath, transferId, progressHandler, wr, false, fileChksm);
                    }
                }
            } catch(Exception) {
                System.IO.File.Delete(tmpPath);
            }
            return (int)WebApiErrors.WEBAPI_ERROR_UNKNOWN;
        }

        /// <summary>
        /// Uses the same request settings and retry rules as DownloadFile, but reads the body into
        /// content as a string. Content is assigned only when a response stream is read, so on
        /// failure it keeps the caller's value. Unlike DownloadFile, resetConnectionOnError
        /// defaults to true, so one repeat is the normal behaviour.
        /// </summary>
        public static int DownloadString(string url, ref string content, HttpWebRequest wr, bool resetConnectionOnError = true)
        {
            try {
                var servicePointKey = new Uri(url).Host;
                var webRequest = (HttpWebRequest)WebRequest.Create(url);
                if(wr != null)
                    wr = webRequest;
                if(webRequest != null) {
                    webRequest.ConnectionGroupName = servicePointKey;
                    webRequest.Headers.Add("Cache-Control", "no-cache");
                    webRequest.Headers.Add("Accept-Encoding", "no-cache");
                    webRequest.KeepAlive = true;
                    webRequest.Proxy = null;
                    webRequest.ReadWriteTimeout = 60000;
                    webRequest.Timeout = 60000;
                    webRequest.ServicePoint.ConnectionLimit = 5;
                    using(var resp = webRequest.GetResponse()) {
                        if(resp != null) {
                            using(var stream = resp.GetResponseStream()) {
                                // A response without a stream falls through to
                                // WEBAPI_ERROR_UNKNOWN even though the server answered.
                                if(stream != null) {
                                    using(var sr = new StreamReader(stream)) {
                                        content = sr.ReadToEnd();
                                        return (int)((resp as HttpWebResponse).StatusCode);
                                    }
                                }
                            }
                        }
                    }
                }
            } catch(System.Net.WebException web) {
                if(web.Response == null && resetConnectionOnError) {
                    return DownloadString(url, ref content, wr, false);
                } else {
                    var errResp = web.Response as HttpWebResponse;
                    if(errResp != null) {
                        if(resetConnectionOnError && (int)errResp.StatusCode != 404 && (int)errResp.StatusCode != 401 && (int)errResp.StatusCode != 500 && (int)errResp.StatusCode != 403) {
                            return DownloadString(url, ref content, wr, false);
                        } else {
                            return (int)errResp.StatusCode;
                        }
                    } else if(resetConnectionOnError) {
                        return DownloadString(url, ref content, wr, false);
                    }
                }
            } catch(Exception) {
            }
            // Reached after a caught non-web exception, a missing response stream, or a network
            // failure with no response once the retry is used up.
            return (int)WebApiErrors.WEBAPI_ERROR_UNKNOWN;
        }
    }
}
