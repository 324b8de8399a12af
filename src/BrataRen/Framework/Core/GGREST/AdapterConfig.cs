/*
 * Holds the settings a REST adapter needs for one service; Validate passes only when every string
 * field is non-empty and both the logger and the HTTP adapter are non-null, and DoRESTPost refuses
 * to send otherwise.
 */
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Core.GGREST
{
	public class AdapterConfig : IValidatable
	{
		public string ServiceModuleName;
		public string SDKVersion;
		public string URL;
		public LogWriter Logger;
		public IHttpAdapter HttpAdapter;
		public string SharedS;

		public AdapterConfig()
		{
		}

		public bool Validate()
		{
			return !string.IsNullOrEmpty(ServiceModuleName)
				   && !string.IsNullOrEmpty(SDKVersion)
				   && !string.IsNullOrEmpty(URL)
				   && Logger != null
				   && HttpAdapter != null
				   && !string.IsNullOrEmpty(SharedS);
		}
	}
}
