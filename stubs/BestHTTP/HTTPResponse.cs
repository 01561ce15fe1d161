// Stand-in for the BestHTTP library's HTTPResponse (not rebuilt): the status and the body of a finished request.
namespace BestHTTP {
	public class HTTPResponse {
		public int StatusCode { get; private set; }
		public byte[] Data { get; private set; }

		// A 2xx status.
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }

		internal HTTPResponse( int statusCode, byte[] data ) {
			StatusCode = statusCode;
			Data = data;
		}
	}
}
