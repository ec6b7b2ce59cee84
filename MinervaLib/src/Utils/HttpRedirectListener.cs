/*
 * Listens on a localhost port for a browser request and answers it with a small HTML page. The
 * request body and URL are kept for the caller. Start opens the listener on the given port or on a
 * random high port. ListenerCallback handles each request and re-arms the listener for the next
 * one. WaitForResponse polls the IsResponded flag that the callback sets, and Reset clears that
 * flag so the next request can be awaited. Response, Url and IsResponded are written on the
 * callback's thread and read by the waiting caller.
 */
using System;
using System.Threading.Tasks;

namespace MinervaLib.Utils
{
    public class HttpRedirectListener
    {
        public int Port { get; private set; }
        public string Response { get; private set; }
        public string Url { get; private set; }
        public bool IsResponded { get; private set; }

        private System.Net.HttpListener m_listener;
        private string m_onSuccessMessage;
        private string m_onErrorMessage;

        /// <summary>
        /// A port of 0 lets Start pick a random free port.
        /// </summary>
        public HttpRedirectListener(string onSuccessMessage, string onErrorMessage, int port = 0)
        {
            m_onSuccessMessage = onSuccessMessage;
            m_onErrorMessage = onErrorMessage;
            Port = port;
        }


        /// <summary>
        /// Returns true at once if already listening. A fixed port gets a single attempt; otherwise
        /// up to 100 random ports from 49152 to 65535 are tried, since Next's upper bound is
        /// exclusive.
        /// </summary>
        public bool Start()
        {
            if (m_listener != null)
                return true;

            // Random port number?
            if (Port != 0)
                return TryStartOnPort(Port);

            var random = new System.Random();
            for (int numTrials=0; numTrials<100; numTrials++)
            {
                var portTrial = random.Next(49152, 65536);
                if (TryStartOnPort(portTrial))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// On success Port holds the port actually used. On failure the listener is closed and
        /// nulled so that Start can try another port from a clean state.
        /// </summary>
        private bool TryStartOnPort(int port)
        {
            try
            {
                m_listener = new System.Net.HttpListener();
                // HttpListener only accepts prefixes that end in "/".
                m_listener.Prefixes.Add("http://localhost:" + port.ToString() + "/");
                m_listener.Start();
                // Arms the first asynchronous accept; ListenerCallback runs when a request
                // arrives.
                m_listener.BeginGetContext(ListenerCallback, null);
                Port = port;
                return true;
            }
            catch
            {
                m_listener.Close();
                m_listener = null;
                return false;
            }
        }

        public void ListenerCallback(IAsyncResult ar)
        {
            try
            {
                // Two-step async
                m_listener.BeginGetContext(ListenerCallback, null);
                System.Net.HttpListenerContext context = m_listener.EndGetContext(ar);

                System.Net.HttpListenerRequest request = context.Request;
                System.Net.HttpListenerResponse response = context.Response;

                // Favicon requests made by browsers get a 404 and leave Response, Url and
                // IsResponded untouched.
                if (!request.Url.ToString().EndsWith("favicon.ico"))
                {
                    // Get response data
                    byte[] incomingBuffer = new byte[10000];
                    // A single Read of up to 10000 bytes is made, so Response holds at most that
                    // much of the body.
                    int bytesReceived = request.InputStream.Read(incomingBuffer, 0, 10000);
                    Response = System.Text.Encoding.UTF8.GetString(incomingBuffer, 0, bytesReceived);
                    // The full request URL is kept, query string included.
                    Url = request.Url.ToString();
                    response.StatusCode = 200;
                    response.ContentType = "text/html";
                    response.ContentEncoding = System.Text.Encoding.UTF8;

                    // Contestar
                    string responseString = string.IsNullOrEmpty(m_onSuccessMessage) ? 
                        "Authorization success. Return now to the app and proceed" : m_onSuccessMessage;
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes("<html><body>" + responseString + "</body></html>");
                    response.ContentLength64 = buffer.Length;
                    response.OutputStream.Write(buffer, 0, buffer.Length);

                    // Todo ok
                    IsResponded = true;
                }
                else
                {
                    response.StatusCode = 404;
                    response.ContentType = "text/html";
                    response.ContentEncoding = System.Text.Encoding.UTF8;
                    string responseString = string.IsNullOrEmpty(m_onErrorMessage) ? 
                        "Authorization error." : m_onErrorMessage;
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes("<html><body>"+ responseString + "</body></html>");
                    response.ContentLength64 = buffer.Length;
                    response.OutputStream.Write(buffer, 0, buffer.Length);
                }
                // Ends the response, so the browser sees it complete and the connection is released.
                response.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Requires a successful Start first, since it re-arms the existing listener.
        /// </summary>
        public void Reset()
        {
            IsResponded = false;
            m_listener.BeginGetContext(ListenerCallback, null);
        }

        /// <summary>
        /// Polls every 500 ms for seconds×2 rounds, so the default of 120 means 240 checks. It
        /// returns silently on timeout, and the caller must check IsResponded.
        /// </summary>
        public async Task WaitForResponse(int seconds = 120)
        {
            for (int numTries = 0, numMaxTries = seconds * 2; !IsResponded && numTries < numMaxTries; numTries++)
                await Task.Delay(500);
        }
    }
}
