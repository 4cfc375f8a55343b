using System;
using System.IO;

namespace SpaceClaimPlugInBase
{
    public static class AppDomainHelper
    {
        /// <summary>
        /// Creates T in a new AppDomain whose base folder is the folder of T's assembly, so that what
        /// T loads is found beside it. Returns null when what was created is not a T. The caller
        /// ends the domain, e.g. through AppDomainWrapper.
        /// </summary>
        public static T CreateTypeInNewDomain<T>(string friendlyName) where T : class
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Path.GetDirectoryName(typeof(T).Assembly.Location);
            AppDomain domain = AppDomain.CreateDomain(friendlyName, null, setup);
            return domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName) as T;
        }
    }
}
