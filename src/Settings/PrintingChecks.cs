/*
 * Flags for which printed documents carry the QR code; each defaults to false.
 */
namespace LormeDor.Back.Tips.Settings
{
    public class PrintingChecks
    {
        public bool GuestBill { get; set; }

        public bool Receipt { get; set; }

        public bool DeliveryInvoice { get; set; }
    }
}
