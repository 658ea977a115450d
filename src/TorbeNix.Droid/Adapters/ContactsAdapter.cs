/*
 * Binds the contact store to an Android list. The adapter copies contacts from
 * SMDatabase.DataAccess, keeps them sorted by display name, and subscribes to the store's events
 * so additions, removals and some property changes redraw the list on the UI thread. GetView fills
 * recycled rows through a view holder, and constructor flags pick the row style: a call button, an
 * add icon, or broadcast checkboxes backed by static name lists. Section-index arrays are rebuilt
 * from the current names, in the order GetNames, GetSectionIndices, GetStartingLetters. The nested
 * filter searches a snapshot of the contacts and swaps the matches into _contacts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.IO;
using Square.Picasso;
using GalaSoft.MvvmLight.Helpers;
using Android.Text.Util;
using com.nostra13.imageloaderdemo.utils;
using android.app;
using Java.Lang;
using Android.Graphics;
using com.lanleria.controls;
using com.welnevex.emojicon;


namespace TorbeNix.Droid
{

	/// <summary>
	/// Serves as list adapter, fast-scroll section indexer and filter source at once, all over the
	/// same _contacts collection, so every index-based member reads whatever collection the filter
	/// last published.
	/// </summary>
	public class ContactsAdapter : BaseAdapter<Contact>, ISectionIndexer, IFilterable
	{

		private Activity context;
		/// <summary>
		/// Rows currently shown; PublishResults replaces this reference with a new collection
		/// holding the filter matches.
		/// </summary>
		private ObservableCollection<Contact> _contacts = new ObservableCollection<Contact>();
	    /// <summary>
	    /// Stays null until the first PerformFiltering call, which points it at the _contacts
	    /// collection of that moment; later searches run against it rather than against the
	    /// filtered list.
	    /// </summary>
	    private ObservableCollection<Contact> _originalData;

	    /// <summary>
	    /// Name snapshot that the section arrays are computed from; it is only refreshed by the
	    /// constructor and Restore, not by store events.
	    /// </summary>
	    private string[] m_names;

		/// <summary>
		/// Starting position of each letter group in m_names, e.g. [0, 2, 3] for Adam, Alice, Bob,
		/// Carl, Cleo.
		/// </summary>
		private int[] m_SectionIndices = new int[0];
		private char[] m_SectionLetters;
		/// <summary>
		/// The same letters boxed as Java objects, because ISectionIndexer.GetSections must return
		/// a Java array.
		/// </summary>
		public Java.Lang.Object[] m_SectionLettersLang;
		private bool _showimages;
        /// <summary>
        /// Keyed by list position and holding only true entries, so its Size() is the number of
        /// highlighted rows.
        /// </summary>
        private SparseBooleanArray _SelectedItemIds;
        /// <summary>
        /// Static, so names collect here across adapter instances; checking and then unchecking one
        /// user leaves the name in both this list and _removeCheckedNames.
        /// </summary>
        public static List<string> _addCheckedNames = new List<string>();
        public static List<string> _removeCheckedNames = new List<string>();

        /// <summary>
        /// Single-add mode: rows show an add icon instead of checkboxes and the call button is not
        /// wired.
        /// </summary>
        public  bool _addContact;
        /// <summary>
        /// Broadcast multi-select mode: rows show checkboxes whose state mirrors
        /// _broadcastselectednames.
        /// </summary>
        bool _addContacts;

        /// <summary>
        /// Usernames currently chosen for the broadcast; only created in broadcast mode, which the
        /// checkbox handler tests by checking for null.
        /// </summary>
        public static List<string> _broadcastselectednames;
        private string username;
        OnContactsChanged contactsChanged;
        /// <summary>
        /// Both store handlers are kept in fields so Dispose can remove the same delegate instances
        /// it added.
        /// </summary>
        System.Collections.Specialized.NotifyCollectionChangedEventHandler contactsCollectionChanged;

		/// <summary>
		/// Any exception during setup is reported to Insights when it is initialized and otherwise
		/// dropped, leaving the adapter partly built.
		/// </summary>
		public ContactsAdapter(Activity context, bool showimages, bool addcontact,bool addcontacts)
		{
			try
			{
				this.context = context;
				_addContact = addcontact;
                _addContacts = addcontacts;

                // Preselects the members already in BroadcastActivity's distribution list so their
                // checkboxes start checked.
                if (_addContacts)
                {
                    _broadcastselectednames = new List<string>();
                    foreach (DistributionMember member in BroadcastActivity._distributionmemberlist)
                    {
                        _broadcastselectednames.Add(member.UserName);
                    }
                }

                // The assignment inside the += both stores and subscribes the delegate;
                // NotifyDataSetChanged must run on the UI thread, hence RunOnUiThread.
                SMDatabase.DataAccess.ContactsChanged += contactsChanged = () =>
				{
                    context.RunOnUiThread(() =>
					{
                        NotifyDataSetChanged();
					});
				};

                // Copies a snapshot (ToList) of the store so later store changes reach _contacts
                // only through the CollectionChanged handler below.
                if (SMDatabase.DataAccess.Contacts.Count != 0)
				{
					foreach (var item in SMDatabase.DataAccess.Contacts.ToList())
					{
						_contacts.Add(item);
						DoSort(_contacts);
					}
				}             
                _SelectedItemIds = new SparseBooleanArray();

				// With an empty store, the section arrays keep their empty defaults,
				// m_SectionLettersLang stays null and Filter is never created.
				if (this._contacts.Count != 0)
				{
					// update our indices
                    m_names = GetNames();
					m_SectionIndices = GetSectionIndices();
					m_SectionLetters = GetStartingLetters();

					if (addcontact)
					{
						// The flag passed on makes the filter trim the query and drop
						// BroadcastActivity.removeusers before its first search.
						Filter = new ContactsFilter(this, context, true);
					}
					else
					{
						Filter = new ContactsFilter(this, context, false);
					}

				}
				_showimages = showimages;

                // when data in our data store changes, notify the adapter and update the UI navigation state correctly

                SMDatabase.DataAccess.Contacts.CollectionChanged += contactsCollectionChanged = (sender, e) =>
				 {
					// Mirrors the store into _contacts: each added item is appended and the list
					// re-sorted; actions other than Add and Remove only trigger the refresh at the
					// end.
					switch (e.Action)
					{
						case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
							foreach (Contact item in e.NewItems)
							{
								_contacts.Add(item);
								DoSort(_contacts);
								context.RunOnUiThread(() =>
								{
									NotifyDataSetChanged();
								});
							}
							break;
						case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
							if (e.OldItems != null)
							{
								foreach (object item in e.OldItems)
								{
									// Removal matches on Username, not on object identity, so a
									// different Contact instance with the same username is still
									// removed.
									_contacts.Remove(_contacts.FirstOrDefault(v => v.Username == ((Contact)item).Username));
									DoSort(_contacts);
									context.RunOnUiThread(() =>
									{
										NotifyDataSetChanged();
									});
								}
							}
							break;
					}

					// Only contacts that arrive through this event get the PropertyChanged hook;
					// those copied in the constructor do not.
					if (e.NewItems != null)
					{

						foreach (Contact item in e.NewItems)
						{
							item.PropertyChanged += Contact_PropertyChanged;
						}
					}

					if (e.OldItems != null)
					{
						foreach (Contact item in e.OldItems)
						{
							item.PropertyChanged -= Contact_PropertyChanged;
						}
					}

					context.RunOnUiThread(() =>
					{
						NotifyDataSetChanged();
					});
				};
			}
            catch (System.Exception ex)
            {
                if (Xamarin.Insights.IsInitialized)
                {
                    Xamarin.Insights.Report(ex, new Dictionary<string, string>
                    {
                        {"source file", "ContactsAdapter.cs"},
                        {"method name", "Constructor"},
                        {"Issue", ex.Message}
                    },
                       Xamarin.Insights.Severity.Error);
                }
            }
		}

		/// <summary>
		/// Refreshes the list only for the five listed properties, which cover what a row displays;
		/// other property changes are ignored.
		/// </summary>
		void Contact_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Type" || e.PropertyName == "Show" || e.PropertyName == "StatusMessage" || e.PropertyName == "ProfilePath" || e.PropertyName == "LastModifiedTime")
			{
				context.RunOnUiThread(() =>
				{
					NotifyDataSetChanged();
				});
			}
		}

		/// <summary>
		/// Posts the sort to the UI thread (Android runs it at once when already on it); Util.Sort
		/// gets the _contacts field keyed on ContactName, whatever collection is passed in.
		/// </summary>
		private void DoSort(ObservableCollection<Contact> contact)
		{
			context.RunOnUiThread(() =>
			{
                Util.Sort(_contacts, v => v.ContactName);          
			});
		}

		/// <summary>
		/// Returns names in the current _contacts order, so it must run after sorting or filtering
		/// for the section arrays to match the rows.
		/// </summary>
		public string[] GetNames()
		{
			string[] str = new string[_contacts.Count];
            for (int i = 0; i < _contacts.Count; i++)
            {
                str[i] = _contacts[i].ContactName;
            }
            return str;
		}
		public override Contact this[int position]
		{
			get { return _contacts[position]; }
		}
		/// <summary>
		/// Requires m_SectionIndices and m_names to be current; with indices [0, 2, 3] and names
		/// Adam, Alice, Bob, Carl, Cleo it yields A, B, C.
		/// </summary>
		private char[] GetStartingLetters()
		{
			char[] result = new char[m_SectionIndices.Length];
			m_SectionLettersLang = new Java.Lang.Object[m_SectionIndices.Length];
			for (int i = 0; i < m_SectionIndices.Length; i++)
			{
				result[i] = m_names[m_SectionIndices[i]][0];
				m_SectionLettersLang[i] = result[i];
			}
			return result;
		}
		/// <summary>
		/// Starts a group wherever the first character differs from the previous name's; the
		/// comparison is case-sensitive, so "adam" after "Zoe" opens a new group.
		/// </summary>
		private int[] GetSectionIndices()
		{
			List<int> sectionIndices = new List<int>();
			if (m_names.Length == 0)
				return new int[0];
			char lastChar = m_names[0][0];
			sectionIndices.Add(0);
			for (int i = 1; i < m_names.Length; i++)
			{
				if (m_names[i][0] != lastChar)
				{
					lastChar = m_names[i][0];
					sectionIndices.Add(i);
				}
			}
			int[] sections = new int[sectionIndices.Count];
			for (int i = 0; i < sectionIndices.Count; i++)
			{
				sections[i] = sectionIndices[i];
			}
			return sections;
		}
		public override int Count
		{
			get { return _contacts.Count; }
		}
		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Uses the holder pattern: a fresh row is inflated and its child views cached in Tag, and
		/// a recycled row reuses them, so every field set here must be reset in each branch or old
		/// values would show.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{

            View view = convertView;
			try
			{
				ContactsHolder holder = null;

				if (view == null)
				{
                    
					view = context.LayoutInflater.Inflate(Resource.Layout.contactslayout, parent, false);
					holder = new ContactsHolder();
					holder.ContactPhoto = view.FindViewById<CircleImageView>(Resource.Id.ivContactProfile);
					holder.ContactName = view.FindViewById<TextView>(Resource.Id.tvcontactname);
					holder.City = view.FindViewById<TextView>(Resource.Id.textView2);
					holder.Country = view.FindViewById<TextView>(Resource.Id.textView3);
					holder.ivCall = view.FindViewById<ImageView>(Resource.Id.call_image);
					holder.CallLayout = view.FindViewById<LinearLayout>(Resource.Id.call_dialler);
					holder.tvstatusMsg = view.FindViewById<EmojiconTextView>(Resource.Id.tvTextmsg);
					holder.onlinestatusView = view.FindViewById<ImageView>(Resource.Id.ivOntnStatus);
                    holder.iv_addcontact = view.FindViewById<ImageView>(Resource.Id.ivaddbutton);
                    holder.cb_check = view.FindViewById<CheckBox>(Resource.Id.checkboxForName);

				

					view.Tag = holder;
				}
				else
				{
					holder = view.Tag as ContactsHolder;
				}

                try
                {
                    // The row position rides on each control's Tag so shared click and check
                    // handlers can find the contact.
                    holder.cb_check.Tag = position;
                    // Removing before adding keeps a recycled checkbox from collecting one extra
                    // handler each time it is rebound.
                    holder.cb_check.CheckedChange -= Holder_cb_check_CheckedChange;
                    holder.cb_check.CheckedChange += Holder_cb_check_CheckedChange;

                    holder.tvstatusMsg.Tag = position;


                    username = _contacts[position].Username;
                    var contactname = _contacts[position].ContactName;


                    // Stays false outside broadcast mode, so the status text branch below depends
                    // on the checkbox branch having run first.
                    var isAppVersionUpdated = false;

                    if (_addContacts)
                    {
                        

                        // Setting Checked here fires the handler above; it is a no-op on the lists
                        // because the name is already present when checking and absent when
                        // unchecking.
                        var ischecked = _broadcastselectednames.Exists(p => p == username);
                        isAppVersionUpdated = Util.IsAppVersionUpdatedByUser(username);
                        if (isAppVersionUpdated)
                        {

                            holder.cb_check.Enabled = true;
                            if (!ischecked)
                            {
                                if (holder.cb_check.Checked)
                                {
                                    holder.cb_check.Checked = false;
                                }
                            }
                            else
                            {
                               
                                holder.cb_check.Checked = true;
                            }
                        }
                        else
                        {
                            if(!ischecked)
                            {
                                if (holder.cb_check.Checked)
                                {
                                    holder.cb_check.Checked = false;
                                }
                            }else
                            {
                                holder.cb_check.Checked = true;
                            }

                            holder.cb_check.Enabled = false;
                        }
                    }
                   
                    // Names of 25 characters or more are cut to the first 25 plus "...", e.g. a
                    // 30-character name shows 28 characters.
                    var name = _contacts[position].ContactName;
                    if (name.Length < 25)
                    {
                        holder.ContactName.Text = name;
                    }
                    else
                    {
                        holder.ContactName.Text = name.Substring(0, 25) + "...";

                    }
                    {
                        // The default image is set first so a recycled row does not show the
                        // previous contact's photo while Picasso loads a 48x48 center-cropped copy
                        // from the file path.
                        holder.ContactPhoto.SetImageResource(Resource.Drawable.defaultContact);
                        if (_contacts[position].ProfilePath != null)
                        {
                            try
                            {
                                Picasso.With(context).Load(new File(_contacts[position].ProfilePath)).Resize(48, 48).CenterCrop().Placeholder(Resource.Drawable.defaultContact)
                                    .Error(Resource.Drawable.defaultContact).Into(holder.ContactPhoto);


                            }
                            catch (System.Exception ex)
                            {
                            }

                        }
                    }
                   
                    // Status messages use the same 25-character cut but append four dots.
                    var statusMessage = _contacts[position].StatusMessage;
                    if (!_addContacts)
                    {
                        if (statusMessage != null)
                        {
                            if (statusMessage.Length < 25)
                            {
                                holder.tvstatusMsg.Text = statusMessage;
                                
                            }
                            else
                            {
                                holder.tvstatusMsg.Text = statusMessage.Substring(0, 25) + "....";
                               
                            }
                        }
                        else
                        {
                            holder.tvstatusMsg.Text = string.Empty;
                        }

                    }else
                    {
                        if (isAppVersionUpdated)
                        {
                            if (statusMessage != null)
                            {
                                if (statusMessage.Length < 25)
                                {
                                    holder.tvstatusMsg.Text = statusMessage;

                                }
                                else
                                {
                                    holder.tvstatusMsg.Text = statusMessage.Substring(0, 25) + "....";

                                }
                            }
                            else
                            {
                                holder.tvstatusMsg.Text = string.Empty;
                            }


                        }
                        else
                        {
                            // In broadcast mode, users whose app version check fails show a fixed
                            // notice instead of their status, and their checkbox was disabled
                            // above.
                            holder.tvstatusMsg.Text = "On unsupported version.";
                        }
                      
                    }
                }
				catch (System.Exception ex)
				{
					
				}
				// Call handlers are wired only in the plain list mode; photo taps open the profile
				// in every mode.
				holder.CallLayout.Tag = position;
				holder.ContactPhoto.Tag = position;
				if (!_addContacts && !_addContact)
				{
					holder.CallLayout.Click -= Call_Click;
					holder.CallLayout.Click += Call_Click;
				}
				holder.ContactPhoto.Click -= Profile_Click;
				holder.ContactPhoto.Click += Profile_Click;
              
                holder.cb_check.Focusable = false;
                // Visibility depends on _showimages first: when it is true only the call icon is
                // shown and the add icon and checkbox are left as the layout or earlier binding
                // set them.
                if (!_showimages)
                {
                   
                    holder.ivCall.Visibility = ViewStates.Gone;
                 
                    if (_addContact)
                    {
                        // username was set from this row's contact earlier in this call.
                        bool isAppVersionUpdated = Util.IsAppVersionUpdatedByUser(username);
                        if (isAppVersionUpdated)
                        {
                            holder.iv_addcontact.Visibility = ViewStates.Visible;
                            holder.cb_check.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            holder.tvstatusMsg.Text = "On unsupported version.";
                            holder.iv_addcontact.Visibility = ViewStates.Gone;
                            holder.cb_check.Visibility = ViewStates.Gone;
                            holder.ivCall.Visibility = ViewStates.Gone;
                        }
                    }
                    else if (_addContacts)
                    {
                       
                        holder.iv_addcontact.Visibility = ViewStates.Gone;
                        holder.cb_check.Visibility = ViewStates.Visible;

                    }
                    else
                    {
                        holder.iv_addcontact.Visibility = ViewStates.Gone;
                        holder.cb_check.Visibility = ViewStates.Gone;

                    }
                }
                else {
                    holder.ivCall.Visibility = ViewStates.Visible;
                }
                // Highlighting is by position, so it stays on a position even if the list is
                // re-sorted or filtered underneath it.
                if (_SelectedItemIds.Get(position))
                {
                    view.SetBackgroundColor(Color.ParseColor("#9EC0FF"));
                }
                else
                {

                    view.SetBackgroundColor(Color.Transparent);
                }
                return view;
            
            }
            catch (System.Exception ex)
            {
                if (Xamarin.Insights.IsInitialized)
                {
                    Xamarin.Insights.Report(ex, new Dictionary<string, string>
                    {
                        {"source file", "ContactsAdapter.cs"},
                        {"method name", "GetView"},
                        {"Issue", ex.Message}
                    },
                       Xamarin.Insights.Severity.Error);
                }
                return view;
            }
		}

		/// <summary>
		/// Without images, the chatbot user's row cannot be selected; every other row is enabled.
		/// </summary>
		public override bool IsEnabled(int position)
		{

			if (!_showimages)
			{
				if (_contacts[position].Username == Manager.chatBotuserId)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return true;
			}
		}

        /// <summary>
        /// The contact is looked up through the position stored in the checkbox Tag by GetView.
        /// </summary>
        private void Holder_cb_check_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var tag = (int)((CheckBox)sender).Tag;
            var username = _contacts[tag].Username;

            var contactname = _contacts[tag].ContactName;

            try
            {
                if (_broadcastselectednames != null)
                {
                    if (e.IsChecked)
                    {


                        // Contains guards keep both the selection and the added/removed logs free
                        // of repeats from one check event.
                        if (!_broadcastselectednames.Contains(username))
                        {
                            _broadcastselectednames.Add(username);

                            _addCheckedNames.Add(username);
                        }
                    }
                    else
                    {
                        if (_broadcastselectednames.Contains(username))
                        {
                           
                            _broadcastselectednames.Remove(username);
                           
                            _removeCheckedNames.Add(username);

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception at:", ex.Message);
            }
        }


		/// <summary>
		/// Without network a toast is shown and no dialog opens. Both dialog paths start
		/// DiallingActivity with the contact's username under the "DialContact" extra.
		/// </summary>
		private void Call_Click(object sender, EventArgs e)
		{
            if (Util.IsNetworkAvailable)
            {
                var selposition = (int)((LinearLayout)sender).Tag;
                var recipient = _contacts[selposition].ContactName;

                string call = "Do you want to call " + recipient + " ?";


                // KitKat and older get a dialog built from a custom layout; newer versions use the
                // themed message dialog.
                if (Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat)
                {
                    View view_dialog_call = LayoutInflater.From(context).Inflate(Resource.Layout.dialog_update, null);

                    TextView txtMsgToDisplay = view_dialog_call.FindViewById<TextView>(Resource.Id.dialog_update_language);
                    txtMsgToDisplay.Text = call;

                    var alertdialog = new AlertDialog.Builder(context)
                        .SetView(view_dialog_call)
                        .SetPositiveButton("Ok", (EventHandler<DialogClickEventArgs>)null)
                        .SetNegativeButton("Cancel", (EventHandler<DialogClickEventArgs>)null)
                        .Create();
                    alertdialog.SetCancelable(false);

                    alertdialog.Show();

                    // GetButton is called after Show because Android dialogs create their buttons
                    // only when shown; a null handler on Cancel still lets it dismiss the dialog.
                    var posButton = alertdialog.GetButton((int)DialogButtonType.Positive);
                    var negButton = alertdialog.GetButton((int)DialogButtonType.Negative);
                    if (posButton != null && negButton != null)
                    {
                        posButton.SetBackgroundColor(Color.White);
                        (posButton).SetTextColor(Color.Black);
                        negButton.SetBackgroundColor(Color.White);
                        (negButton).SetTextColor(Color.Black);
                    }

                    // The OK handler is attached to the button directly, so this dialog closes by
                    // the explicit Dismiss after starting the call.
                    posButton.Click += delegate 
                    {                    
                        var intent = new Intent(context, typeof(DiallingActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                        intent.PutExtra("DialContact", _contacts[selposition].Username);
                        context.StartActivity(intent);

                        alertdialog.Dismiss();
                    };
                }
                else
                {

                    var alert = new AlertDialog.Builder(context,Resource.Style.CustomTheme_Dialog);
                    alert.SetMessage(call);

                    

                    alert.SetPositiveButton("Yes", (s, ex) =>
                    {
                        var intent = new Intent(context, typeof(DiallingActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                        intent.PutExtra("DialContact", _contacts[selposition].Username);
                        context.StartActivity(intent);
                    });

                    alert.SetNegativeButton("No", (s, ex) =>
                    {

                    });

                    alert.SetCancelable(false);


                    var dialog = alert.Create();
                    dialog.Show();
                    DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
                    int width = displayMetrics.WidthPixels;
                    // Done after Show so the dialog window spans the screen width.
                    dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                }               
            }
            else
            {
                Toast.MakeText(context, "Please check your network connection", ToastLength.Short).Show();

            }
		}

		/// <summary>
		/// Opens the full-size profile view, passing the stored photo path (possibly null) and the
		/// username.
		/// </summary>
		private void Profile_Click(object sender, EventArgs e)
		{
		    var selposition = (int)((ImageView) sender).Tag;

            var filepath = _contacts[selposition].ProfilePath;

            var userName = _contacts[selposition].Username;


			var i = new Intent(context, typeof(ProfileFullView));
			i.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
			i.PutExtra("profilefilepath", filepath);
			i.PutExtra("UserName", userName);
			context.StartActivity(i);
		}


		/// <summary>
		/// Flips the highlight of one position via SelectView.
		/// </summary>
		public void ToggleSelection(int position)
		{
			
			SelectView(position, !_SelectedItemIds.Get(position));
		}
		// Remove selection after unchecked
		public void RemoveSelection()
		{
			_SelectedItemIds = new SparseBooleanArray();

			NotifyDataSetChanged();
		}
		// Item checked on selection
		public void SelectView(int position, bool value)
		{

			// Unselected positions are deleted rather than stored as false, which keeps
			// GetSelectedCount equal to the number of highlighted rows.
			if (value)
			{
				_SelectedItemIds.Put(position, value);
			}
			else
			{
				_SelectedItemIds.Delete(position);
			}
			NotifyDataSetChanged();

		}
		/// <summary>
		/// Returns the position wrapped as a Java object; the Contact itself is read through the
		/// indexer.
		/// </summary>
		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}
		// Get number of selected item
		public int GetSelectedCount()
		{
			// Counts positions currently highlighted.
			return _SelectedItemIds.Size();
		}

		// Get total selected item
		public SparseBooleanArray GetSelectedIds()
		{
			return _SelectedItemIds;
		}

		/// <summary>
		/// Clamps out-of-range sections: with indices [0, 2, 3], section 5 maps to 2 and returns 3,
		/// section -1 returns 0; with no sections it returns 0.
		/// </summary>
		public int GetPositionForSection(int section)
		{
            if (m_SectionIndices.Length != 0)
            {
                if (section >= m_SectionIndices.Length)
                {
                    section = m_SectionIndices.Length - 1;
                }
                else if (section < 0)
                {
                    section = 0;
                }
                {
                    return m_SectionIndices[section];
                }
            }
            else
            {
                return 0;
            }
		}
		/// <summary>
		/// Finds the first group start beyond the position and returns the group before it: with
		/// [0, 2, 3], position 1 gives 0 and position 4 gives 2.
		/// </summary>
		public int GetSectionForPosition(int position)
		{
			for (int i = 0; i < m_SectionIndices.Length; i++)
			{
				if (position < m_SectionIndices[i])
				{
					return i - 1;
				}
			}
            
            return m_SectionIndices.Length - 1;
           
		}

		public Java.Lang.Object[] GetSections()
		{
			return m_SectionLettersLang;
		}

		/// <summary>
		/// Empties only the section data; _contacts keeps its rows until a filter result replaces
		/// them.
		/// </summary>
		public void Clear()
		{
            m_SectionIndices = new int[0];
            m_SectionLetters = new char[0];
            m_SectionLettersLang= new Java.Lang.Object[0];
            m_names = new string[0];

			context.RunOnUiThread(() =>
			{
				NotifyDataSetChanged();
			});
		}

		/// <summary>
		/// Rebuilds the section data from whatever _contacts holds now, so it should run after
		/// filter results have been published.
		/// </summary>
		public void Restore()
		{
		    m_names = GetNames();
			m_SectionIndices = GetSectionIndices();
			m_SectionLetters = GetStartingLetters();
			context.RunOnUiThread(() =>
			{
				NotifyDataSetChanged();
			});

		}

		/// <summary>
		/// Maps a position to the start of its letter group, e.g. position 4 gives section 2 and
		/// start 3 with [0, 2, 3].
		/// </summary>
		public int GetSectionStart(int itemPosition)
		{
			return GetPositionForSection(GetSectionForPosition(itemPosition));
		}


		public Filter Filter { get; private set; }


		public override void NotifyDataSetChanged()
		{
			base.NotifyDataSetChanged();
		}

		//The screen is gone: the store's events no longer reach this adapter
		protected override void Dispose(bool disposing)
		{
			SMDatabase.DataAccess.ContactsChanged -= contactsChanged;
			SMDatabase.DataAccess.Contacts.CollectionChanged -= contactsCollectionChanged;
			base.Dispose(disposing);
		}

        private class ContactsHolder : Java.Lang.Object
        {
            public ImageView ivCall { get; set; }
            public ImageView ivChat { get; set; }
            public TextView ContactName { get; set; }
            public CircleImageView ContactPhoto { get; set; }
            public TextView City { get; set; }
            public TextView Country { get; set; }

            public LinearLayout CallLayout { get; set; }
            public EmojiconTextView tvstatusMsg { get; set; }
            public ImageView onlinestatusView { get; set; }

            public ImageView iv_addcontact { get; set; }
            public CheckBox cb_check { get; set; }

        }

        /// <summary>
        /// PerformFiltering runs on the filter's worker thread and hands results to PublishResults,
        /// which runs on the UI thread; contacts cross between them as Java objects.
        /// </summary>
        private class ContactsFilter : Filter
		{
			private readonly ContactsAdapter _adapter;
			private Activity _context;
			private bool _addcontacts;


			public ContactsFilter(ContactsAdapter adapter,Activity context,bool addcontact)
            {
                _adapter = adapter;
				_context = context;	
				_addcontacts = addcontact;		
            }

			protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
			{
				var returnObj = new FilterResults();
				var results = new List<Contact>();

				// In add-contact mode surrounding spaces are ignored, so " bo " searches as "bo".
				if (_addcontacts && constraint != null)
			    {
			        constraint = new Java.Lang.String(constraint.ToString().Trim());
			    }


				
				try
				{
					// The first search captures the base list; in add-contact mode it first
					// removes BroadcastActivity.removeusers from _contacts so they never appear in
					// any search.
					if (_adapter._originalData == null)
					{
						//Remove selected usernames from past

						if (_addcontacts)
						{
							foreach (Contact c in BroadcastActivity.removeusers)
							{
								string s = SMDatabase.DataAccess.GetContactName(c.Username);
								_adapter._contacts.Remove(c);
							}
						}

						_adapter._originalData = _adapter._contacts;
					}

					// A null query yields an empty result, which PublishResults ignores.
					if (constraint == null)
					{
						return returnObj;
					}

					var length = constraint.ToString().Length;
					if (_adapter._originalData != null && _adapter._originalData.Any())
					{
						if (constraint.ToString() != string.Empty)
						{
							// Names with a space match word by word: "sm" matches "John Smith"
							// because "Smith" starts with it, ignoring case.
							foreach (Contact item in _adapter._originalData)
							{
								string nameoritem = item.ContactName;
								int indexofspace = nameoritem.IndexOf(' ');
								indexofspace++;
							    string[] splittedname = nameoritem.Split(' ');									
							    int numberofspace = nameoritem.Count(char.IsWhiteSpace);
								if (indexofspace != 0)
								{
									if (constraint.Count(char.IsWhiteSpace) == 0)
									{
										// Loops over every part split on a single space; setting i
										// past the end stops after the first matching word so a
										// contact is added once.
										for (var i = 0; i <= numberofspace; i++)
										{
											if (splittedname[i].Length >= length && (splittedname[i].Substring(0, length)).ToString().ToLower() == constraint.ToString().ToLower())
											{
												results.Add(item);
												i = numberofspace + 1;
											}
										}
									}
									else
									{
										// A query containing a space matches anywhere in the full
										// name, ignoring case, e.g. "n sm" matches "John Smith".
										if ((nameoritem).ToString().ToLower().Contains(constraint.ToString().ToLower()))
										{
											results.Add(item);
										}
									}

								}
								else
								{
									// Single-word names match only as a case-insensitive prefix,
									// so "bo" matches "Bob" but "ob" does not.
									if (nameoritem.Length >= length && (nameoritem.Substring(0, length)).ToString().ToLower() == constraint.ToString().ToLower())
									{
										results.Add(item);
									}
								}
							}
						}
						else
						{
							// Reached only for an empty query, which every name contains, so all
							// contacts are returned.
							results.AddRange(_adapter._originalData.Where(u => u.ContactName.ToLower().Contains(constraint.ToString())));
						}

					}

					// Contacts are wrapped as Java objects so they can travel in
					// FilterResults.Values.
					returnObj.Values = FromArray(results.Select(r => r.ToJavaObject()).ToArray());

					returnObj.Count = results.Count;

					constraint.Dispose();
				}
				catch (System.Exception ex)
				{

				}

				return returnObj;
			}

			protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
			{
				try
				{
					// Matches are converted back to Contact objects and become the new _contacts;
					// the section arrays are not rebuilt here.
					if (constraint != null)
					{
						using (var values = results.Values)
							_adapter._contacts = new ObservableCollection<Contact>(values.ToArray<Java.Lang.Object>().Select(r => r.ToNetObject<Contact>()).ToList());

						_context.RunOnUiThread(() =>
						{
							_adapter.NotifyDataSetChanged();
						});
						constraint.Dispose();
						results.Dispose();
					}
				}
				catch (System.Exception ex)
				{

				}
			}

		

		}
	}
}
