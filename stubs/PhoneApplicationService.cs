// Stand-in for the phone shell's application service (Microsoft.Phone.Shell): there is no
// screen saver here; it only keeps the idle detection mode it is given.
namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled,
    }

    public class PhoneApplicationService
    {
        public static readonly PhoneApplicationService Current = new PhoneApplicationService();

        public IdleDetectionMode UserIdleDetectionMode { get; set; }
    }
}
