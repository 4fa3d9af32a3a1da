/*
 * Draws an energy bar as a row of segments, one for each unit of MaxEnergy. A change to Energy or
 * MaxEnergy triggers RedrawBar, which builds a new list of EnergyBarModel items and sets it as the
 * items source of barStack. Segments below Energy get the RoyalBlueSecondary colour and the rest
 * get RoyalBlueLight.
 */
using Elmezo.Model;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnergyBar : StackLayout
    {

        public static readonly BindableProperty EnergyProperty = BindableProperty.Create(nameof(Energy), typeof(int), typeof(EnergyBar), default(int), Xamarin.Forms.BindingMode.TwoWay, propertyChanged: RedrawBar);

        public static readonly BindableProperty MaxEnergyProperty = BindableProperty.Create(nameof(MaxEnergy), typeof(int), typeof(EnergyBar), default(int), Xamarin.Forms.BindingMode.TwoWay, propertyChanged: RedrawBar);


        public int Energy
        {
            get { return (int)GetValue(EnergyProperty); }
            set
            {
                // Equal values return early, so no change notification is raised.
                if (Energy == value)
                    return;

                SetValue(EnergyProperty, value);
                OnPropertyChanged(nameof(Energy));
            }
        }
        public int MaxEnergy
        {
            get { return (int)GetValue(MaxEnergyProperty); }
            set
            {
                if (MaxEnergy == value)
                    return;

                SetValue(MaxEnergyProperty, value);
                OnPropertyChanged(nameof(MaxEnergy));
            }
        }

        public EnergyBar()
        {
            InitializeComponent();

        }

        static void RedrawBar(BindableObject bindable, object oldValue, object newValue)
        {
            // RedrawBar is a static callback shared by both properties, so it gets the instance
            // from the bindable argument.
            if (!(bindable is EnergyBar bar))
            {
                return;
            }

            var barModels = new List<EnergyBarModel>();
            // With MaxEnergy 5 and Energy 3, this gives three RoyalBlueSecondary items and then
            // two RoyalBlueLight items. If MaxEnergy is zero or negative, the list is empty. If
            // Energy is at least MaxEnergy, every segment is filled.
            for(var i = 0; i < bar.MaxEnergy; i++)
            {
                if(i < bar.Energy)
                {
                    barModels.Add(new EnergyBarModel((Color) Application.Current.Resources["RoyalBlueSecondary"]));
                }
                else
                {
                    barModels.Add(new EnergyBarModel((Color)Application.Current.Resources["RoyalBlueLight"]));
                }
                
            }
            // A new list replaces the old source each time, so the layout rebuilds all the segment
            // views.
            bar.barStack.SetValue(BindableLayout.ItemsSourceProperty, barModels);
        }

    }
}
