/*
 * Sends typed requests to an HTTP API whose method and relative URL come from a per-SendType
 * attribute cache. Every public call first makes sure there is a bearer token. If the cached token
 * is missing or expired, client credentials are posted as form content to the Token endpoint, and
 * the token is stored in the shared HttpClient's default Authorization header. The request is then
 * sent to the configured base endpoint combined with the relative URL, and the response body is
 * parsed into TResponse. Transport and parse failures come back as error responses from
 * Response.CreateError.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Resto.Front.Api.DalneNex.Attributes;
using Resto.Front.Api.DalneNex.Enums;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.DalneNex.Models;
using Resto.Front.Api.DalneNex.Resources;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal sealed class HttpSender : IHttpSender
    {
        private readonly IPluginCashRegisterSettings _pluginCashRegisterSettings;
        private readonly ISendConfigAttributeCache _sendConfigAttributeCache;
        /// <summary>
        /// Seconds; applied as the HttpClient timeout in the constructor.
        /// </summary>
        private const int _defaultWaitingTime = 30;
        /// <summary>
        /// Milliseconds waited before every request, including the token request.
        /// </summary>
        private const int _requestDelay = 100;
        /// <summary>
        /// One client per sender, used for all requests. Its default header carries the token, so
        /// the token and the client must stay together.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();
        private readonly ILog _log;

        /// <summary>
        /// Null until the first successful token request. After that it is replaced only by a newer
        /// successful one.
        /// </summary>
        private Token _token;

        #region Constructor

        public HttpSender(
            IPluginContextWrapper pluginContext,
            IPluginCashRegisterSettings pluginCashRegisterSettings,
            ISendConfigAttributeCache sendConfigAttributeCache)
        {
            _log = pluginContext.Log;
            _sendConfigAttributeCache = sendConfigAttributeCache;
            _pluginCashRegisterSettings = pluginCashRegisterSettings;

            _httpClient.Timeout = TimeSpan.FromSeconds(_defaultWaitingTime);
        }

        #endregion

        #region Public Methods
        
        public async Task<TResponse> SendAsync<TResponse, TRequest>(TRequest request, SendType sendType)
            where TResponse : Response
        {
            // The token is refreshed before the send type is checked, so a token failure is
            // reported even for an unknown send type.
            var isTokenUpdated = await TokenUpdate();
            if (!isTokenUpdated)
            {
                return Response.CreateError<TResponse>(Language.ErrorReceivingToken);
            }
            _sendConfigAttributeCache.Cache.TryGetValue(sendType, out var sendConfigAttribute);

            TResponse response;

            // Unknown is rejected even if the cache holds an entry for it.
            if (sendConfigAttribute == null || sendType == SendType.Unknown)
            {
                response = Response.CreateError<TResponse>($"SendConfigAttribute is Unknown for {sendType}");
            }
            else
            {
                response = await SendAsync<TResponse, TRequest>(request, sendConfigAttribute);
            }

            return response;
        }

        #endregion

        #region Private

        private async Task<TResponse> SendAsync<TResponse, TRequest>(TRequest request, SendConfigAttribute sendConfigAttribute)
            where TResponse : Response
        {
            _log.StartMethod(nameof(request), request);
            _log.DebugInfo(nameof(sendConfigAttribute), sendConfigAttribute);
            await Task.Delay(_requestDelay);

            try
            {
                // Each request goes to the endpoint of the current settings.
                var httpRequestMessage = new HttpRequestMessage(sendConfigAttribute.Method,
                    new Uri(new Uri(_pluginCashRegisterSettings.EndpointSetting.Value), sendConfigAttribute.Url));

                // A null request is sent with no body.
                if (request != null)
                {
                    AddRequestContent(httpRequestMessage, request);
                }

                // The status code is not inspected; whatever body comes back is parsed into
                // TResponse.
                var httpResponseMessage = await _httpClient.SendAsync(httpRequestMessage);
                var responseContent = await httpResponseMessage.Content.ReadAsStringAsync();

                var isSuccessfulParsed = responseContent.TryParseJson<TResponse>(out var response, out var exceptionMessage);

                var responseMessage = isSuccessfulParsed
                    ? response
                    : Response.CreateError<TResponse>(exceptionMessage);

                if (isSuccessfulParsed)
                {
                    _log.FinishMethod(nameof(response), response);
                }
                else
                {
                    _log.DebugError(exceptionMessage);
                }

                return responseMessage;
            }
            catch (Exception e)
            {
                // This catches bad endpoint URIs, timeouts and network errors. The message
                // includes the relative URL, not the full address.
                _log.DebugError($"Error sending HTTP request to {sendConfigAttribute.Url}: {e.Message}");
                return Response.CreateError<TResponse>($"Error sending HTTP request to {sendConfigAttribute.Url}: {e.Message}");
            }
        }

        private void AddRequestContent<TRequest>(HttpRequestMessage httpRequestMessage, TRequest request)
        {
            _log.StartMethod();

            // Form content, such as the token request built in TokenUpdate, is sent as is; any
            // other request is serialized to JSON.
            if (request is FormUrlEncodedContent formUrlEncodedContent)
            {
                httpRequestMessage.Content = formUrlEncodedContent;
                return;
            }
            else
            {
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                httpRequestMessage.Content = content;
            }

            _log.FinishMethod();
        }

        private async Task<bool> TokenUpdate()
        {
            // With no token yet, "?." yields null rather than false, so a refresh is requested.
            if (_token?.IsExpired == false)
            {
                return true;
            }

            var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["client_id"] = _pluginCashRegisterSettings.ClientIdSettings.Value,
                ["client_secret"] = _pluginCashRegisterSettings.ClientSecretSettings.Value,
            });

            _sendConfigAttributeCache.Cache.TryGetValue(SendType.Token, out var sendConfigAttribute);

            // Without a Token configuration, the public SendAsync returns the ErrorReceivingToken
            // error.
            if (sendConfigAttribute == null)
            {
                return false;
            }

            // This calls the private overload directly, so the token request does not re-enter
            // TokenUpdate.
            var token = await this.SendAsync<Token, FormUrlEncodedContent>(content, sendConfigAttribute);

            if (token?.IsSuccessful != true)
            {
                return false;
            }

            _token = token;

            // Setting the default header makes every later request on this client carry the new
            // token.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token.AccessToken);

            return true;
        }

        #endregion
    }
}
