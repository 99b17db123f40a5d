/*
 * Immutable description of one usage entry from a device's HID descriptor: its page and usage
 * numbers, report type, how its value is interpreted, and its size. Deserialize copies a device
 * connector DTO field by field. HidDescriptor.Find matches on the first three fields, and
 * HidChannel's filters branch on HidValueType.
 */
using Dto = Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.HidUsage;
namespace Fenlario.NET.Sdk.Comm
{
    public class HidUsage
    {
        public int UsagePage { get; }
        public int Usage { get; }
        public ReportType ReportType { get; }
        public HidValueType HidValueType { get; }
        public int ReportSize { get; }
        public HidUsage(int usagePage, int usage, ReportType reportType, HidValueType hidValueType,
            int reportSize)
        {
            UsagePage = usagePage;
            Usage = usage;
            ReportType = reportType;
            HidValueType = hidValueType;
            ReportSize = reportSize;
        }
        public override string ToString()
        {
            return $"UsagePage: {UsagePage}, Usage: {Usage}, ReportType: {ReportType}, HidValueType: {HidValueType}, ReportSize: {ReportSize}";
        }

        public static HidUsage Deserialize(Dto dto)
        {
            return new HidUsage(
                usagePage: dto.UsagePage,
                usage: dto.Usage,
                reportType: dto.ReportType,
                hidValueType: dto.HidValueType,
                reportSize: dto.ReportSize
            );
        }
    }
}
