// Stand-in for Firebase Dynamic Links and Invites for Unity (Firebase.DynamicLinks, Firebase.Invites): the long link is built
// from its parts; no service stands behind it, so an invite arrives only as the Player or a test delivers a link opened.
using System;
using System.Linq;

namespace Firebase.DynamicLinks
{
    public class AndroidParameters
    {
        public AndroidParameters(string packageName)
        {
            PackageName = packageName;
        }

        public string PackageName { get; set; }
    }

    public class IOSParameters
    {
        public IOSParameters(string bundleId)
        {
            BundleId = bundleId;
        }

        public string BundleId { get; set; }
        public string AppStoreId { get; set; }
    }

    public class DynamicLinkComponents
    {
        private readonly Uri m_link;
        private readonly string m_domainUriPrefix;

        public DynamicLinkComponents(Uri link, string domainUriPrefix)
        {
            m_link = link;
            m_domainUriPrefix = domainUriPrefix;
        }

        public AndroidParameters AndroidParameters { get; set; }
        public IOSParameters IOSParameters { get; set; }

        // The manual long form: prefix/?link=...&apn=...&ibi=...&isi=...
        public Uri LongDynamicLink
        {
            get
            {
                string url = m_domainUriPrefix.TrimEnd('/') + "/?link=" + Uri.EscapeDataString(m_link.ToString());
                if (AndroidParameters != null)
                {
                    url += "&apn=" + Uri.EscapeDataString(AndroidParameters.PackageName);
                }
                if (IOSParameters != null)
                {
                    url += "&ibi=" + Uri.EscapeDataString(IOSParameters.BundleId);
                    if (!string.IsNullOrEmpty(IOSParameters.AppStoreId))
                    {
                        url += "&isi=" + Uri.EscapeDataString(IOSParameters.AppStoreId);
                    }
                }
                return new Uri(url);
            }
        }
    }
}

namespace Firebase.Invites
{
    public class InviteReceivedEventArgs : EventArgs
    {
        public Uri DeepLink { get; internal set; }
    }

    public static class FirebaseInvites
    {
        public static event EventHandler<InviteReceivedEventArgs> InviteReceived;

        // The app opened from a shared link (the Player's link command, or a test's own call): a dynamic link hands on the
        // deep link of its link parameter, any other link itself. Listeners of objects destroyed by an earlier run in the
        // same process are left out.
        public static void Receive(Uri link)
        {
            string parameter = link.Query.TrimStart('?').Split('&').FirstOrDefault(p => p.StartsWith("link="));
            Uri deepLink = parameter == null ? link : new Uri(Uri.UnescapeDataString(parameter.Substring(5)));
            foreach (EventHandler<InviteReceivedEventArgs> handler in InviteReceived?.GetInvocationList() ?? new Delegate[0])
            {
                if (!(handler.Target is UnityEngine.Object owner) || owner)
                {
                    handler(null, new InviteReceivedEventArgs { DeepLink = deepLink });
                }
            }
        }
    }
}
