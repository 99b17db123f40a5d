/*
 * Plain data holder with four settable string properties, each null until assigned.
 */
namespace IxraVan {
    public class AboutData
    {
        public string appName { get; set; }
        public string version { get; set; }
        public string copyright { get; set; }
        public string runningOn { get; set; }
    }
}
