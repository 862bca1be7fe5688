// Stand-in for ZXing.Net.Mobile.Forms (not served here): the camera scanner page. A code that
// the person holds up (Scan) is reported through OnScanResult while the page is scanning.
using ZXing;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// The camera reads a QR code holding text; nothing happens unless the page is scanning.
        /// </summary>
        public bool Scan(string text)
        {
            if (!IsScanning)
                return false;
            OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            return true;
        }
    }
}
