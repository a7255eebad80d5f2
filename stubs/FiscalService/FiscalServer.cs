// Stand-in for the remote fiscal service: HTTP listener, OAuth tokens and routing to the register.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace FiscalService
{
    public sealed class FiscalServer : IDisposable
    {
        private static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings
        {
            Culture = CultureInfo.InvariantCulture,
            FloatParseHandling = FloatParseHandling.Decimal,
            DateParseHandling = DateParseHandling.None,
        };

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, DateTime> _tokens = new Dictionary<string, DateTime>(); // token -> expiry (UTC)
        private readonly string _clientId, _clientSecret;
        private readonly int _tokenSeconds;
        private readonly Register _register;
        private Thread _thread;
        private bool _disposed;

        public FiscalServer(int port, string clientId, string clientSecret, string registrationId = "REG-1", string cashRegisterId = "1", int tokenSeconds = 3600)
        {
            if (port <= 0 || port > 65535) throw new ArgumentOutOfRangeException(nameof(port));
            if (tokenSeconds <= 0) throw new ArgumentOutOfRangeException(nameof(tokenSeconds));
            _clientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            _clientSecret = clientSecret ?? throw new ArgumentNullException(nameof(clientSecret));
            _tokenSeconds = tokenSeconds;
            _register = new Register(registrationId, cashRegisterId);
            _listener.Prefixes.Add($"http://127.0.0.1:{port.ToString(CultureInfo.InvariantCulture)}/");
        }

        /// <summary>Starts listening and serving on a background thread; each request runs on the thread pool.</summary>
        public void Start()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(FiscalServer));
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "FiscalServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            try { _listener.Close(); } catch (ObjectDisposedException) { }
            _thread?.Join(2000);
        }

        private void Listen()
        {
            while (!_disposed)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) when (!_disposed && _listener.IsListening) { continue; }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            object body;
            try { body = Dispatch(context.Request); }
            catch (FiscalError e) { status = e.Status; body = new { error = e.Message }; }
            catch (Exception e) when (e is JsonException || e is FormatException || e is OverflowException)
            {
                status = 400;
                body = new { error = "bad request body: " + e.Message };
            }
            catch (Exception e) { status = 500; body = new { error = "internal error: " + e.Message }; }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                var response = context.Response;
                response.StatusCode = status;
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception) { /* the client went away */ }
        }

        private object Dispatch(HttpListenerRequest request)
        {
            var method = request.HttpMethod.ToUpperInvariant();
            var segments = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var path = string.Join("/", segments);
            // Mono's listener already answers 411 to a POST without Content-Length (curl -X POST with no -d) but
            // still hands the request over; refuse it here too so that nothing changes.
            if (method == "POST" && request.Headers["Content-Length"] == null && request.Headers["Transfer-Encoding"] == null)
                throw new FiscalError(411, "Content-Length required");
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

            if (path == "oauth/token" && method == "POST") return IssueToken(body);
            Authorize(request.Headers["Authorization"]);

            if (segments.Length >= 4 && segments[0] == "api" && segments[1] == "v1")
            {
                var id = segments[3];
                if (segments[2] == "cash_registers" && segments.Length <= 5)
                {
                    if (id != _register.CashRegisterId) throw FiscalError.NotFound($"unknown cash register '{id}'");
                    if (segments.Length == 4 && method == "GET") return _register.Info();
                    if (segments.Length == 5 && segments[4] == "vat_rates" && method == "GET") return new { items = _register.Rates };
                }
                else if (segments[2] == "registrations" && segments.Length == 5)
                {
                    if (id != _register.RegistrationId) throw FiscalError.NotFound($"unknown registration '{id}'");
                    if (method == "POST")
                    {
                        switch (segments[4])
                        {
                            case "receipts": return _register.Document(DocKind.Receipt, Read<DocumentRequest>(body));
                            case "returns": return _register.Document(DocKind.Return, Read<DocumentRequest>(body));
                            case "preorders": return _register.Document(DocKind.Preorder, Read<DocumentRequest>(body));
                            case "cash_insertions": return _register.Cash(true, Read<CashRequest>(body));
                            case "cash_withdrawals": return _register.Cash(false, Read<CashRequest>(body));
                            case "nonfiscal_receipts": return _register.Nonfiscal(Read<NonfiscalRequest>(body));
                            case "x_reports": return _register.Report(false);
                            case "z_reports": return _register.Report(true);
                        }
                    }
                }
            }
            throw FiscalError.NotFound($"no endpoint {method} /{path}");
        }

        private static T Read<T>(string body) where T : class, new() =>
            string.IsNullOrWhiteSpace(body) ? new T() : JsonConvert.DeserializeObject<T>(body, ReadSettings) ?? new T();

        private object IssueToken(string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            if (form["client_id"] != _clientId || form["client_secret"] != _clientSecret) throw new FiscalError(401, "invalid client_id or client_secret");
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            var token = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var now = DateTime.UtcNow;
            lock (_tokens)
            {
                foreach (var old in _tokens.Where(t => t.Value <= now).Select(t => t.Key).ToList()) _tokens.Remove(old);
                _tokens[token] = now.AddSeconds(_tokenSeconds);
            }
            return new { access_token = token, token_type = "Bearer", expires_in = _tokenSeconds };
        }

        private void Authorize(string header)
        {
            const string scheme = "Bearer ";
            if (header == null || !header.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                throw new FiscalError(401, "missing bearer token");
            var token = header.Substring(scheme.Length).Trim();
            lock (_tokens)
            {
                if (!_tokens.TryGetValue(token, out var expires)) throw new FiscalError(401, "unknown access token");
                if (DateTime.UtcNow >= expires) throw new FiscalError(401, "access token expired");
            }
        }
    }
}
