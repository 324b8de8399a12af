/*
 * Sends HTTP requests through one static HttpClient shared by every instance, returning the raw
 * HttpResponseMessage. Any exception raised while sending becomes a GGException with code
 * HTTP_ADAPTER_EXCEPTION. Each constructor call replaces the shared client with a new one using
 * the given timeout, and can install a certificate check on ServicePointManager, which applies to
 * the whole process. Default headers are set on the current client, so they must be set again
 * after another instance is constructed.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

namespace BrataRen.Framework.Http
{
    public class HttpAdapterAsyncImpl : IHttpAdapterAsync {
        /// <summary>
        /// In seconds. The constructor turns it into the client's Timeout, so a request that waits
        /// longer is cancelled and surfaces as a wrapped exception.
        /// </summary>
        private const float DEFAULT_REQUEST_TIMEOUT = 5; //5 sec.
        private static HttpClient client;
        private bool manualCertificateValidationFlag = true;

        public HttpAdapterAsyncImpl (float i_timeoutSeconds = DEFAULT_REQUEST_TIMEOUT
            , bool i_manualCertificateValidation = true) {
            //SET CERTIFICATE MANUAL VALIDATION FLAG
            manualCertificateValidationFlag = i_manualCertificateValidation;

            // With the flag off, a callback installed by an earlier instance stays in place,
            // because the callback is only ever assigned here.
            if (manualCertificateValidationFlag)
                ServicePointManager.ServerCertificateValidationCallback = SHA256CertificateManualValidation;

            // Assigning Http Client..
            // (over the device's network: with GAME_SERVER set, the game's hosts are the stand-in server)
            client = new HttpClient(new StandIns.Server.StandInHttpHandler()) {
                Timeout = TimeSpan.FromSeconds(i_timeoutSeconds)
            };
        }

        public void SetDefaultRequestHeaders(Dictionary<string, string> i_headers = null) {
            if (i_headers != null) {
                // A null map leaves the existing headers alone. A non-null map, even an empty one,
                // first clears all defaults.
                client.DefaultRequestHeaders.Clear();
                foreach (var header in i_headers)
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);
            }
        }

        private bool SHA256CertificateManualValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            bool sha256Flag = true;

            // A name mismatch or a missing certificate is rejected at once, before any chain
            // check.
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
                return false;

            if (sslPolicyErrors != SslPolicyErrors.None) {
                for (int i = 0; i < chain.ChainStatus.Length; i++) {
                    // For each chain status other than unknown revocation, the chain is rebuilt
                    // with online revocation checking across the whole chain and a one-minute
                    // fetch limit. One failed rebuild makes the result false. With no policy
                    // errors, the result is true without any rebuild.
                    if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown) {
                        chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                        bool chainIsValid = chain.Build((X509Certificate2)certificate);
                        if (!chainIsValid) {
                            sha256Flag = false;
                        }
                    }
                }
            }
            return sha256Flag;
        }

        /// <summary>
        /// GET VERB..
        /// </summary>
        /// <param name="i_url"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<HttpResponseMessage> Get(string i_url) {
            try {
                return await HttpAdapterAsyncImpl.client.GetAsync(i_url);
            } catch (Exception e) {
                // Wrapping through the Exception overload puts e.Message into the [10009]
                // template's details and keeps e as RootException.
                throw GGExceptionHelper.CreateException(GGCoreErrors.HTTP_ADAPTER_EXCEPTION, e);
            }
        }

        /// <summary>
        /// POST VERB..
        /// </summary>
        /// <param name="i_url"></param>
        /// <param name="i_payload"></param>
        /// <param name="i_headers"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<HttpResponseMessage> Post(string i_url, byte[] i_payload, Dictionary<string, string> i_headers = null) {
            // The ByteArrayContent is built outside the try, so a null payload throws its own
            // ArgumentNullException unwrapped.
            var data = new ByteArrayContent(i_payload);
            var reqMessage = new HttpRequestMessage(HttpMethod.Post, i_url) { Content = data };

            if (i_headers != null) {
                // Headers that the request collection rejects, such as content headers like
                // Content-Type, are added to the content headers instead.
                foreach (var header in i_headers)
                    if (!reqMessage.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        data.Headers.Add(header.Key, header.Value);
            }

            try {
                return await HttpAdapterAsyncImpl.client.SendAsync(reqMessage);
            } catch (Exception e) {
                throw GGExceptionHelper.CreateException(GGCoreErrors.HTTP_ADAPTER_EXCEPTION, e);
            }
        }

        /// <summary>
        /// PUT VERB..
        /// </summary>
        /// <param name="i_url"></param>
        /// <param name="i_payload"></param>
        /// <param name="i_headers"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<HttpResponseMessage> Put(string i_url, byte[] i_payload, Dictionary<string, string> i_headers = null) {
            // Same body and header handling as Post, with the PUT method instead.
            var data = new ByteArrayContent(i_payload);
            var reqMessage = new HttpRequestMessage(HttpMethod.Put, i_url) { Content = data };

            if (i_headers != null) {
                foreach (var header in i_headers)
                    if (!reqMessage.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        data.Headers.Add(header.Key, header.Value);
            }

            try {
                return await HttpAdapterAsyncImpl.client.SendAsync(reqMessage);
            } catch (Exception e) {
                throw GGExceptionHelper.CreateException(GGCoreErrors.HTTP_ADAPTER_EXCEPTION, e);
            }
        }

        /// <summary>
        /// SEND METHOD - TO CALL ALL POSSIBLE HTTP VERBS..
        /// </summary>
        /// <param name="i_method"></param>
        /// <param name="i_url"></param>
        /// <param name="i_payload"></param>
        /// <param name="i_headers"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<HttpResponseMessage> Send(HttpMethod i_method, string i_url, byte[] i_payload = null, Dictionary<string, string> i_headers = null) {
            var reqMessage = new HttpRequestMessage(i_method, i_url);

            //SET PAYLOAD..
            if (i_payload != null) {
                // Content is set only when a payload is given, so a verb without a payload sends
                // no body.
                reqMessage.Content = new ByteArrayContent(i_payload);
            }

            //SET HEADERS..
            if (i_headers != null) {
                foreach (var header in i_headers)
                    if (!reqMessage.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        reqMessage.Content.Headers.Add(header.Key, header.Value);
            }

            //SEND REQUEST..
            try {
                // Cancellations and network failures from SendAsync are caught and rethrown as
                // GGException, with the original kept as RootException.
                return await HttpAdapterAsyncImpl.client.SendAsync(reqMessage);
            } catch (Exception e) {
                throw GGExceptionHelper.CreateException(GGCoreErrors.HTTP_ADAPTER_EXCEPTION, e);
            }
        }
    }
}
