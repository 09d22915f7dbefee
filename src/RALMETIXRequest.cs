using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Represents a request message on the RALMETIX admin interface.
	/// Use this class to prepare a request with parameters and then call Execute() to send it to the server. Sample code: 
	/// <c>
	///  RALMETIXResponse response = CreateRequest("start").Param("timestamp", true).Execute();
	/// </c>
	/// </summary>
	internal class RALMETIXRequest
	{
		private readonly RALMETIXClient client;
		private readonly string actionName;
		/// <summary>
		/// Parameters are written to the JSON "params" object in insertion order; adding the same
		/// name twice throws ArgumentException from Dictionary.Add, so each Param name may be used
		/// only once per request.
		/// </summary>
		private readonly Dictionary<string, object> parameters;

		/// <summary>
		/// Creates a request.
		/// </summary>
		/// <param name="client">Client from which this request is created. This request will copy some of its properties.</param>
		/// <param name="actionName">Name of the action.</param>
		internal RALMETIXRequest(RALMETIXClient client, string actionName)
		{
			this.client = client;
			this.actionName = actionName;
			this.parameters = new Dictionary<string, object>();
		}

		/// <summary>
		///  Gets the name of the action.
		/// </summary>
		public string ActionName
		{
			get { return actionName; }
		}

		/// <summary>
		/// Adds a bool parameter
		/// </summary>
		/// <param name="name">The name of the parameter</param>
		/// <param name="value">The value of the parameter</param>
		/// <returns>The request, used for chaining</returns>
		public RALMETIXRequest Param(string name, bool value)
		{
			this.parameters.Add(name, value);
			return this;
		}

		/// <summary>
		/// Adds a int parameter
		/// </summary>
		/// <param name="name">The name of the parameter</param>
		/// <param name="value">The value of the parameter</param>
		/// <returns>The request, used for chaining</returns>
		public RALMETIXRequest Param(string name, int value)
		{
			this.parameters.Add(name, value);
			return this;
		}

		/// <summary>
		/// Adds a string parameter
		/// </summary>
		/// <param name="name">The name of the parameter</param>
		/// <param name="value">The value of the parameter</param>
		/// <returns>The request, used for chaining</returns>
		public RALMETIXRequest Param(string name, string value)
		{
			this.parameters.Add(name, value);
			return this;
		}

		/// <summary>
		/// Adds a parameter that is a name/value map
		/// </summary>
		/// <param name="name">The name of the parameter</param>
		/// <param name="value">The map of the parameter</param>
		/// <returns>The request, used for chaining</returns>
		public RALMETIXRequest Param (string name, Dictionary<string, object> value)
		{
			this.parameters.Add(name, value);
			return this;
		}

		/// <summary>
		/// Sends the request to the server and returns the response.
		/// </summary>
		/// <returns>Response to the request.</returns>
		public RALMETIXResponse Execute ()
		{
			// The timeout is in milliseconds, so 100000 gives 100 seconds to get a response; it
			// does not limit how long the body takes to read.
			return this.Execute(100000); // default to 100-second timeout
		}

		/// <summary>
		/// Sends the request to the server and returns the response.
		/// </summary>
		/// <returns>Response to the request.</returns>
		public RALMETIXResponse Execute (int timeout)
		{
			// The JSON text is kept so every failure message below can quote the exact request
			// that was sent.
			string json = this.ToJson();
			HttpWebResponse response = this.DoHttpRequest(json, timeout);

			string responseText;
			try
			{
				// An HTTP error status never reaches here because DoHttpRequest already turned it
				// into an RALMETIXException; this only catches failures while reading a successful
				// body.
				responseText = GetResponseText(response);
			} 
			catch (WebException ex)
			{
				string errorMessage = string.Format("Failed to get response text for request <{0}>.", json);
				throw new RALMETIXException(errorMessage, ex);
			}

			JObject responseObject;
			try
			{
				// The body must be a single JSON object; an empty body or a JSON array also fails
				// here and is reported with the raw text.
				responseObject = JObject.Parse(responseText);
			} 
			catch (Exception ex)
			{
				string errorMessage = string.Format("Failed to parse response text for request <{0}>. Response text: {1}", json, responseText);
				throw new RALMETIXException(errorMessage, ex);
			}

			return new RALMETIXResponse(this.actionName, responseObject);
		}

		/// <summary>
		/// Produces {"action": name, "params": {...}}; with no parameters "params" is still written
		/// as an empty object.
		/// </summary>
		private string ToJson()
		{
			StringBuilder jsonBuilder = new StringBuilder();
			using (JsonWriter jsonWriter = new JsonTextWriter(new StringWriter(jsonBuilder)))
			{
				jsonWriter.WriteStartObject();
				jsonWriter.WritePropertyName("action");
				jsonWriter.WriteValue(this.ActionName);
				jsonWriter.WritePropertyName("params");
				jsonWriter.WriteStartObject();
				RALMETIXRequest.WriteJsonParameterValues(jsonWriter, this.parameters);
				jsonWriter.WriteEndObject();
				jsonWriter.WriteEndObject();
				jsonWriter.Close();
			}

			return jsonBuilder.ToString();
		}

		private static void WriteJsonParameterValues(JsonWriter writer, Dictionary<string, object> parameters)
		{
			foreach (KeyValuePair<string, object> pair in parameters)
			{
				writer.WritePropertyName(pair.Key);
				// Only Dictionary<string, object> is nested; any other value, including other
				// collection types, goes to WriteValue, which accepts only primitive-like values
				// and throws for the rest.
				if (pair.Value is Dictionary<string, object>)
				{
					writer.WriteStartObject();
					// Recursion has no depth limit, so a dictionary that contains itself never
					// ends.
					RALMETIXRequest.WriteJsonParameterValues(writer, (Dictionary<string, Object>)pair.Value);
					writer.WriteEndObject();
				}
				else
				{
					writer.WriteValue(pair.Value);
				}
			}
		}

		private HttpWebResponse DoHttpRequest(string json, int timeout)
		{
            // ContentLength must be the byte count, not the character count, because non-ASCII
            // characters take more than one UTF-8 byte.
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.client.BaseUrl);
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8"; // must be explicitly set in .NET
            request.ContentLength = bytes.Length; // must be explicitly set in .NET
            // The password is sent only Base64 encoded in a header, so anyone who can read the
            // traffic can read it.
            request.Headers.Add("X-RALMETIX-Authentication", Convert.ToBase64String(Encoding.UTF8.GetBytes(this.client.Password)));
            // Timeout covers connecting and waiting for the response headers; ReadWriteTimeout is
            // made infinite so long-running actions whose body arrives slowly are not cut off.
            request.Timeout = timeout;
			request.ReadWriteTimeout = System.Threading.Timeout.Infinite;

            string errorText;

            try
			{
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
					stream.Close();
				}
				
				// HttpWebRequest throws WebException for non-success status codes, so error
				// responses land in the catch block below.
				return (HttpWebResponse)request.GetResponse();
			}
			catch (WebException ex)
			{	
				// This default stays in the message if the error response body cannot be read;
				// that read failure is swallowed so the original WebException remains the inner
				// exception.
				errorText = "(unable to get response text)";
				try
				{
					errorText = GetResponseText(ex.Response);					
				} 
				catch
				{}

				string message = string.Format("Request <{0}> failed: {1}", json, errorText);
				throw new RALMETIXException(message, ex);
			 }
        }

        private static string GetResponseText(WebResponse response)
        {
            // A WebException from a connection failure or timeout has no Response, so null gives
            // an empty text rather than an exception.
            if (response == null)
            {
                return "";
            }

            string responseText;
            using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
            {
                responseText = streamReader.ReadToEnd();
            }

            // Closing the response frees the connection; without it later requests to the same
            // host can stall on the connection limit.
            response.Close();
            return responseText;
        }
    }
}
