using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenranix.RALMETIX
{
	internal class RALMETIXResponse
    {         
		/// <summary>
		/// "result" must be present and numeric or the cast throws. Missing text fields become "".
		/// A missing or null "feedback" stays null.
		/// </summary>
		public RALMETIXResponse(string requestActionName, JObject jsonObj)
        {
			RequestActionName = requestActionName;
			Result = (int)jsonObj["result"];
			Message = (string)jsonObj["message"] ?? "";
			Cause = (string)jsonObj["cause"] ?? "";
			StackTrace = (string)jsonObj["stacktrace"] ?? "";
			Feedback = jsonObj["feedback"]?.Type == JTokenType.Null ? null : (JObject) jsonObj["feedback"];
		}
		
		public string RequestActionName { get; private set; }

		public int Result { get; private set; }

		public JObject Feedback { get; private set; }
		
		public string Message { get; private set; }
		
		public string Cause { get; private set; }
		
		public string StackTrace { get; private set; }

		/// <summary>
		/// Any non-zero result raises RALMETIXException. Returns this for chaining.
		/// </summary>
		public RALMETIXResponse CheckSuccess()
		{
			if (Result != 0)
				throw new RALMETIXException(this);

			return this;
		}

		/// <summary>
		/// Round-trips through a JSON string. Returns null when the response had no feedback.
		/// </summary>
		public TResult FeedbackAs<TResult>() where TResult : class
		{
			if (Feedback == null)
				return null;

			return JsonConvert.DeserializeObject<TResult>(Feedback.ToString());
		}
    }
}
