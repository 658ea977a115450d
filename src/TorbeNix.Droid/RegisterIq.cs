/*
 * Declares an empty class whose only member is a parameterless constructor, with no state or
 * behaviour.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace TorbeNix.Droid
{
    public class RegisterIq
    {
        public RegisterIq()
        {
        }
    }
}
