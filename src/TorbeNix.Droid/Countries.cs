/*
 * Defines the shapes XmlSerializer maps a country list onto. The root element is named after the
 * class, and inside it a countries element holds country children, each with code and name
 * elements.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Refractored.Components.StickyListHeaders;

namespace TorbeNix.Droid
{
    #region C# classes for parsering XML file
    public class Countries
    {
        /// <summary>
        /// With no XmlRoot, the expected document reads as
        /// &lt;Countries&gt;&lt;countries&gt;&lt;country&gt;&lt;code/&gt;&lt;name/&gt;&lt;/country&gt;&lt;/countries&gt;&lt;/Countries&gt;.
        /// </summary>
        [System.Xml.Serialization.XmlArray("countries"),
        System.Xml.Serialization.XmlArrayItem("country", typeof(Country))]
        public List<Country> countries;
    }

    public class Country
    {
        [System.Xml.Serialization.XmlElement("code")]
        public string code { get; set; }
        [System.Xml.Serialization.XmlElement("name")]
        public string name { get; set; }
    }
    #endregion
}
