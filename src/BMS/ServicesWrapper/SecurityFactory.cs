namespace BMS.ServicesWrapper.Security
{
    using System;

    public class WindowsSecurity
    {
        /// <summary>
        /// The Windows domain of the current user.
        /// </summary>
        public string GetCurrentDomain()
        {
            return Environment.UserDomainName;
        }
    }

    public static class SecurityFactory
    {
        public static readonly WindowsSecurity InstanceWindows = new WindowsSecurity();
    }
}
