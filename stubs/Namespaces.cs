// Namespaces that the app's files import but whose types no file uses.
// A namespace exists for the compiler only where it is declared in the same build or holds a type,
// so this file is compiled into the app (TorbeNix.Droid.csproj), not into Stubs.dll.
namespace Android { }
namespace Android.Database.Sqlite { }
namespace Android.Media.Audiofx { }
namespace Android.Renderscripts { }
namespace GalaSoft.MvvmLight.Threading { }
namespace Java.Net { }
namespace Java.Security { }
namespace Java.Util { }
// The maker's libraries and other apps' namespaces, named in using lines only.
namespace RALMERIO.SystemEx { }
namespace RegistrationProcess { }
namespace RegistrationProcess.Activities { }
namespace SecureMessaging { }
namespace SecureMessaging.Shared.Core { }
namespace SELDAREL.Restservice.RestAPI { }
namespace SIPComponent { }
namespace TorbeNix.Common { }
namespace TorbeNix.Common.Infrastructure { }
namespace TorbeNix.Common.Models { }
namespace TorbeNix.Core { }
namespace TorbeNix.DataModels { }
namespace TorbeNix.Droid.Custom.Dialogs { }
namespace TorbeNix.Droid.Resources.Layout { }
namespace TorbeNix.DroidClasses { }
namespace TorbeNix.Helpers { }
namespace TorbeNix.IAX { }
namespace TorbeNix.Interfaces { }
namespace TorbeNix.Models { }
namespace TorbeNix.Services { }
namespace TorbeNix.Services.MessageService { }
namespace TorbeNix.SupportingClasses { }
namespace TorbeNix.Utilities { }
namespace TorbeNix.Utility { }
namespace TorbeNix.ViewModels.Infrastructure { }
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
