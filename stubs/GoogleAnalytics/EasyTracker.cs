// Stand-in for Google Analytics' EasyTracker (no package serves it): the analytics
// service is not rebuilt, so every call records nothing.
namespace GoogleAnalytics
{
    public class EasyTracker
    {
        static readonly Tracker tracker = new Tracker();

        public static Tracker GetTracker()
        {
            return tracker;
        }
    }

    public class Tracker
    {
        public void SendEvent(string category, string action, string label, long value)
        {
        }

        public void SendView(string screenName)
        {
        }
    }
}
