/*
 * A DatePicker with a nullable, two-way bindable date that shows the SelectDate prompt as its
 * Format while empty. Picker Date changes flow into NullableDate through OnPropertyChanged.
 * Setting NullableDate pushes the value back into Date through UpdateDate, so the two stay in
 * step.
 */
using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace DrataTo.Controls
{
    public class CustomDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create<CustomDatePicker, DateTime?>(
            p => p.NullableDate, default(DateTime?), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the real Format while the prompt is shown; it stays null until the first empty
        /// UpdateDate and is restored once a value arrives.
        /// </summary>
        string _format;

        public CustomDatePicker()
        {
            TextColor = App.TextColor;
            BackgroundColor = Color.FromRgb(232, 235, 237);
            if (Device.RuntimePlatform == Device.iOS)
            {
                HeightRequest = 40;
            }
            // Setting MinValue and then the old date forces two Date changes even when the user
            // confirms the same date. This makes OnPropertyChanged copy it into NullableDate,
            // which replaces the prompt.
            Unfocused += (sender, e) =>
            {
                var date = Date;
                Date = DateTime.MinValue;
                Date = date;
            };
        }

        public DateTime? NullableDate
        {
            get
            {
                return (DateTime?)GetValue(NullableDateProperty);
            }
            set
            {
                SetValue(NullableDateProperty, value);
                UpdateDate();
            }
        }

        void UpdateDate()
        {
            if (NullableDate.HasValue)
            {
                if (_format != null)
                    Format = _format;

                Date = NullableDate.Value;
            }
            else
            {
                // Keeps the current Format only when it is not already the prompt, so a second
                // empty call does not save the prompt text as the format.
                if (Format != AppResources.SelectDate)
                    _format = Format;
                Format = AppResources.SelectDate;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateDate();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Every Date change, including those made by UpdateDate itself, is mirrored into
            // NullableDate.
            if (propertyName == "Date")
                NullableDate = Date;
        }
    }
}
