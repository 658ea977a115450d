// Namespaces that the app's files import but whose types no joined file uses (yet).
// A namespace exists for the compiler only where it is declared in the same build or holds a type,
// so this file is compiled into the app (TorbeNix.Droid.csproj), not into Stubs.dll.
namespace Android { }
namespace Android.App { }
namespace Android.Content { }
namespace Android.OS { }
namespace Android.Runtime { }
namespace Android.Util { }
namespace Android.Views { }
namespace Android.Widget { }
namespace GalaSoft.MvvmLight.Threading { }
namespace RALMERIO.SystemEx { }
namespace TorbeNix.Droid.Adapters { }
// Outside libraries the app imports without using a type of them (support helper).
namespace Android.Support.V4.Content { }
namespace GalaSoft.MvvmLight.Command { }
namespace GalaSoft.MvvmLight.Helpers { }
namespace Org.Json { }
namespace System.Json { }
namespace Xamarin.Geolocation { }
namespace android.app { }
namespace com.nostra13.imageloaderdemo.utils { }
namespace com.refractored.components.stickylistheaders { }
namespace Com.Refractored.Components.StickyListHeaders { }
