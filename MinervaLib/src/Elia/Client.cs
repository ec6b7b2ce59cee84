/*
 * Logs in to the Elia translator site with a fixed account and translates text by posting it in
 * chunks to the site's AJAX endpoint, sending browser-style requests. Connect must succeed first.
 * It scrapes a CSRF token from the translator page, posts the login form, then scrapes the token
 * again. That token goes with every later request, along with the cookies gathered in the shared
 * container. TranslateString calls Connect on demand, splits the text, posts each chunk and joins
 * the parsed results in order, reporting progress after each chunk.
 */
using MinervaLib.TorleZa;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace MinervaLib.Elia
{
    public class Client
    {
        /// <summary>
        /// One container is shared by the handler and every request this class builds, so the
        /// session cookies set by the login carry over to all later calls on this instance.
        /// </summary>
        private CookieContainer m_cookies;
        private HttpClientHandler m_httpClientHandler;
        private HttpClient m_client;
        /// <summary>
        /// Null until a page scrape succeeds; Connect overwrites it before login and again after
        /// it, and the parameter builders read whatever value it holds at call time.
        /// </summary>
        private string? m_csrfMiddlewareToken;

        private const string m_eliaEmail = "translator.user@mail.example";
        private const string m_eliaPassword = "<ELIA_PASSWORD>";
        
        /// <summary>
        /// Set true only after the post-login token scrape succeeds; TranslateString also stores
        /// Connect's result here.
        /// </summary>
        private bool m_connected = false;

        public Client()
        {
            m_cookies = new CookieContainer();
            // Redirects are not followed, so Connect sees the login POST's 302 Found status
            // itself; gzip and deflate responses are decompressed by the handler.
            m_httpClientHandler = new()
            {
                AllowAutoRedirect = false,
                CookieContainer = m_cookies,
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
            };
            m_client = new HttpClient(m_httpClientHandler);
        }
        public async Task<bool> Connect()
        {
            // Once logged in, repeated calls do no network work.
            if (m_connected)
            {
                return true;
            }

            // First scrape: the token from the page before login, which the login form must send.
            var request = MinervaLib.Utils.Http.CreateGetRequest("https://elia.eus/itzultzailea", m_cookies);
            string responseHtml = await MinervaLib.Utils.Http.SafeReadAsync(await m_client.SendAsync(request));
            var match = Regex.Match(responseHtml,
                "<input type=\"hidden\" name=\"csrfmiddlewaretoken\" value=\"([^\"]+)\""
            );
            if (match.Success)
            {
                m_csrfMiddlewareToken = match.Groups[1].Value;
            }
            else
            {
                return false;
            }

            var bodyParams = new Dictionary<string, string>
            {
                { "csrfmiddlewaretoken", m_csrfMiddlewareToken },
                { "email", m_eliaEmail },
                { "password", m_eliaPassword }
            };
            var additionalHeaders = new Dictionary<string, string>
            {
                { "Referer", "https://elia.eus/saioa_hasi" }
            };
            request = MinervaLib.Utils.Http.CreatePostRequest("https://elia.eus/saioa_hasi", bodyParams, m_cookies, null, additionalHeaders);
            var response = await m_client.SendAsync(request);
            // A successful login answers with 302 Found; any other status, such as 200 with the
            // form shown again, fails the connect and leaves the client disconnected.
            if (response.StatusCode != HttpStatusCode.Found)
            {
                return false;
            }
            m_cookies.Add(new Cookie("cookies_accepted", "1", "/", "elia.eus"));
            m_cookies.Add(new Cookie("banner", "1240", "/", "elia.eus"));
            
            // Second scrape: the token from the logged-in page replaces the pre-login one, and
            // only a successful match here marks the client as connected.
            request = MinervaLib.Utils.Http.CreateGetRequest("https://elia.eus/itzultzailea", m_cookies);
            responseHtml = await MinervaLib.Utils.Http.SafeReadAsync(await m_client.SendAsync(request));
            match = Regex.Match(responseHtml,
                "<input type=\"hidden\" name=\"csrfmiddlewaretoken\" value=\"([^\"]+)\""
            );
            if (match.Success)
            {
                m_csrfMiddlewareToken = match.Groups[1].Value;
                m_connected = true;
            }
            else
            {
                return false;
            }
            
            return m_connected;
        }

        /// <summary>
        /// Maps the three handled languages to two-letter codes; any other Language value gives
        /// null, which is put into the form dictionaries as it is.
        /// </summary>
        string? LanguageCode(Language language)
        {
            switch (language)
            {
                case Language.Castellano:
                    { return "es"; }
                case Language.English:
                    { return "en"; }
                case Language.Euskera:
                    { return "eu"; }
            }
            return null;
        }

        /// <summary>
        /// Form body for one chunk. It reads the current token, so it has to be built after
        /// Connect; the engine "1" and model "general" are fixed.
        /// </summary>
        Dictionary<string, string> TranslateStringParameters(string inputString, Language srcLanguage, Language targetLanguage)
        {
            return new Dictionary<string, string>
            {
                { "csrfmiddlewaretoken", m_csrfMiddlewareToken },
                { "source_language", LanguageCode(srcLanguage) },
                { "input_text", inputString },
                { "translation_engine", "1" },
                { "target_language", LanguageCode(targetLanguage) },
                { "translation_model", "general" }
            };
        }

        /// <summary>
        /// Returns the joined translation, or null when connecting fails, when any chunk's response
        /// does not parse, or when an exception is thrown, which is printed to the console.
        /// </summary>
        public async Task<string?> TranslateString(string inputString, Language srcLanguage, Language targetLanguage, Action<double>? onProgressChange = null)
        {
            try
            {
                if (!m_connected)
                {
                    m_connected = await Connect();
                }
                if (!m_connected)
                {
                    return null;
                }

                // El traductor no mantiene los retornos de carro si encuentra sólo \n. Necesita \r\n.
                inputString = Regex.Replace(inputString, @"(?<!\r)\n", "\r\n");

                // El traductor sólo acepta 400 caracteres por transacción y
                // suele cortar por la mitad (literalmente) las frases, por lo
                // que las frases se parten en trozos por separado de manera intencionada.
                List<string> textChunks = Utils.SplitBySentences(inputString, 400);

                // Browser-style fetch and XHR headers, built once and sent with every chunk
                // request.
                var additionalHeaders = new Dictionary<string, string>();
                additionalHeaders["sec-ch-ua"] = "Not;A Brand\"; v = \"99\", \"Microsoft Edge\"; v = \"91\", \"Chromium\"; v = \"91\"";
                additionalHeaders["X-Requested-With"] = "XMLHttpRequest";
                additionalHeaders["Origin"] = "https://elia.eus";
                additionalHeaders["Accept"] = "application/json, text/javascript, */*; q=0.01";
                additionalHeaders["Referer"] = "https://elia.eus/itzultzailea";
                additionalHeaders["Sec-Fetch-Site"] = "same-origin";
                additionalHeaders["Sec-Fetch-Mode"] = "cors";
                additionalHeaders["Sec-Fetch-Dest"] = "empty";

                // Starts as null; string concatenation treats null as empty, so the first chunk's
                // result becomes the whole value. With no chunks at all the method returns null,
                // as on failure.
                string? translation = null;
                int numChunksProcessed = 0;
                // Progress starts at 0, then after each chunk it is the fraction done: with 4
                // chunks the callback gets 0, 0.25, 0.5, 0.75 and 1.
                onProgressChange?.Invoke(0);
                foreach (var chunk in textChunks)
                {
                    var bodyParams = TranslateStringParameters(chunk, srcLanguage, targetLanguage);
                    HttpRequestMessage request = MinervaLib.Utils.Http.CreatePostRequest("https://elia.eus/ajax/translate_string", bodyParams, m_cookies, null, additionalHeaders);
                    var response = await m_client.SendAsync(request);
                    string responseString = await MinervaLib.Utils.Http.SafeReadAsync(response);
                    string? chunkTranslation = JsonParser.ParseQueryResponse(responseString);
                    // A chunk that was not translated fails the whole text rather than leaving a gap.
                    if (chunkTranslation == null)
                        return null;
                    // Chunk results are joined in send order with no separator added between them.
                    translation += chunkTranslation;
                    ++numChunksProcessed;
                    onProgressChange?.Invoke((double)numChunksProcessed / textChunks.Count);
                }
                return translation;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        /// Query parameters for ChangeTargetLanguage. They use other key names than
        /// TranslateStringParameters and an engine name instead of the numeric engine.
        /// </summary>
        Dictionary<string, string> SetTargetLanguageParameters(Language sourceLanguage, Language targetLanguage)
        {
            return new Dictionary<string, string>
            {
                { "csrfmiddlewaretoken", m_csrfMiddlewareToken },
                { "source", LanguageCode(sourceLanguage) },
                { "target", LanguageCode(targetLanguage) },
                { "engine", "nmt" },
                { "translation_model", "general" }
            };
        }

        /// <summary>
        /// Sends the language pair as query parameters to the glossary endpoint, reads the response
        /// to the end and discards it, then waits half a second before returning.
        /// </summary>
        private async Task ChangeTargetLanguage(Language sourceLanguage, Language targetLanguage)
        {
            var bodyParams = SetTargetLanguageParameters(sourceLanguage, targetLanguage);
            var getUri = MinervaLib.Utils.Http.FormUriWithGetParameters("https://elia.eus/ajax/active_glossaries_with_pair", bodyParams);
            var request = MinervaLib.Utils.Http.CreateGetRequest(getUri, m_cookies);
            var response = await m_client.SendAsync(request);
            await MinervaLib.Utils.Http.SafeReadAsync(response);
            await Task.Delay(500);
        }
    }
}
