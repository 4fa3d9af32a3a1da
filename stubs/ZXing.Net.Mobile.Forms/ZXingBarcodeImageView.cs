// Stand-in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView: encodes its value with ZXing.Net into Matrix; nothing is drawn.
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : View
    {
        static BindableProperty Create<T>(string name, T defaultValue = default) =>
            BindableProperty.Create(name, typeof(T), typeof(ZXingBarcodeImageView), defaultValue,
                propertyChanged: (b, o, n) => ((ZXingBarcodeImageView)b).Encode());

        public static readonly BindableProperty BarcodeValueProperty = Create<string>(nameof(BarcodeValue));
        public static readonly BindableProperty BarcodeFormatProperty = Create(nameof(BarcodeFormat), BarcodeFormat.QR_CODE);
        public static readonly BindableProperty BarcodeOptionsProperty = Create<EncodingOptions>(nameof(BarcodeOptions));

        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }
        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }

        /// <summary>Stand-in only: the encoded barcode, or null while there is no value.</summary>
        public BitMatrix Matrix { get; private set; }

        /// <summary>
        /// Where the library's view hands the barcode to a platform renderer to draw, this one
        /// encodes it again after every change of value, format or options and only stores the
        /// matrix.
        /// </summary>
        void Encode()
        {
            Matrix = string.IsNullOrEmpty(BarcodeValue) ? null
                : new BarcodeWriterGeneric { Format = BarcodeFormat, Options = BarcodeOptions ?? new EncodingOptions() }.Encode(BarcodeValue);
            OnPropertyChanged(nameof(Matrix));
        }
    }
}
