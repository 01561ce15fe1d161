// Stand-in for the Facebook SDK's result types (SDK not rebuilt): what the login, graph and share callbacks receive.
using System.Collections.Generic;

namespace Facebook.Unity {
	public interface IResult {
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult {
	}

	public interface IGraphResult : IResult {
	}

	public interface IShareResult : IResult {
		string PostId { get; }
	}

	class FacebookResult : ILoginResult, IGraphResult, IShareResult {
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
		public string PostId { get; set; }
	}
}
