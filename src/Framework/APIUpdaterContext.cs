/*
 * Holds the configuration provider of one update, set once when constructed and read-only
 * afterwards.
 */
using APIUpdater.Framework.Configuration;

namespace APIUpdater.Framework.Contexts
{
	public class APIUpdaterContext
	{
		public APIUpdaterContext(IConfigurationProvider configuration)
		{
			Configuration = configuration;
		}

		public IConfigurationProvider Configuration { get; private set; }
	}
}
