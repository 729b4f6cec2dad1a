/*
 * Lists the ring colours and whether each is unlocked: the page reads RingColours.xml from
 * isolated storage, turns each Colour entry into a ColourItem and binds the list to the
 * ringColours control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using System.Net.NetworkInformation;

namespace Ring_Toss
{
    public partial class OptionsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Filled once by the constructor and used as the ItemsSource of ringColours.
        /// </summary>
        List<ColourItem> ringColoursList = new List<ColourItem>();

        public OptionsPage()
        {
            InitializeComponent();
            loadRingColours();
        }

        private void listBox1_SelectionChanged
            (object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Expects a RingColours root whose Colour children each hold ColourName and Unlocked
        /// elements; children with other names are ignored. Both elements must be present, because
        /// FirstOrDefault yields null for a missing one and Value is then read. Unlocked goes
        /// through Boolean.Parse, which accepts true or false in any letter case and throws on
        /// anything else.
        /// </summary>
        private void loadRingColours()
        {
            XDocument xdoc;
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Open needs the file to exist; MainPage copies it into storage when it
                // is missing.
                using (IsolatedStorageFileStream rawStream = new IsolatedStorageFileStream("RingColours.xml", FileMode.Open,
                                                                                            isolatedStorage))
                {
                    xdoc = XDocument.Load(rawStream);
                }
            }
            IEnumerable<XElement> colourElements =
                from element in xdoc.Element("RingColours").Elements()
                where (element.Name.LocalName == "Colour")
                select element;
            foreach (XElement rowItem in colourElements)
            {
                XElement colourNameElement = rowItem.Elements().Where(
                    element => element.Name.LocalName == "ColourName").FirstOrDefault();
                XElement unlockedElement = rowItem.Elements().Where(
                    element => element.Name.LocalName == "Unlocked").FirstOrDefault();
                string Name = colourNameElement.Value;
                bool Unlocked = Boolean.Parse(unlockedElement.Value);

                ringColoursList.Add(
                    new ColourItem(Name, Unlocked)
                    );
            }
            ringColours.ItemsSource = ringColoursList;
        }
    }

    /// <summary>
    /// A plain item for the list binding, holding a colour's name and whether it is unlocked.
    /// </summary>
    public class ColourItem
    {
        public ColourItem(string col, bool unlocked)
        {
            Colour = col;
            Unlocked = unlocked;
        }

        public string Colour { get; set; }

        public bool Unlocked { get; set; }
    }
}
