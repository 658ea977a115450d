#pragma warning disable 1591

namespace TorbeNix.Droid
{
	/// <summary>
	///  Maintains all the resource IDs of the APP
	///  AUTO-GENERATED Class,never modify
	/// </summary>
	public partial class Resource
	{
		


		
		public class Layout
		{
			
			/// <summary>File: Resources/layout/abc_action_bar_title_item.xml
			/// Resource ID: 2130903040</summary>
			public const int abc_action_bar_title_item = 2130903040;
			
			/// <summary>File: Resources/layout/abc_action_bar_up_container.xml
			/// Resource ID: 2130903041</summary>
			public const int abc_action_bar_up_container = 2130903041;
			
			/// <summary>File: Resources/layout/abc_action_bar_view_list_nav_layout.xml
			/// Resource ID: 2130903042</summary>
			public const int abc_action_bar_view_list_nav_layout = 2130903042;
			
			/// <summary>File: Resources/layout/abc_action_menu_item_layout.xml
			/// Resource ID: 2130903043</summary>
			public const int abc_action_menu_item_layout = 2130903043;
			
			/// <summary>File: Resources/layout/abc_action_menu_layout.xml
			/// Resource ID: 2130903044</summary>
			public const int abc_action_menu_layout = 2130903044;
			
			/// <summary>File: Resources/layout/abc_action_mode_bar.xml
			/// Resource ID: 2130903045</summary>
			public const int abc_action_mode_bar = 2130903045;
			
			/// <summary>File: Resources/layout/abc_action_mode_close_item_material.xml
			/// Resource ID: 2130903046</summary>
			public const int abc_action_mode_close_item_material = 2130903046;
			
			/// <summary>File: Resources/layout/abc_activity_chooser_view.xml
			/// Resource ID: 2130903047</summary>
			public const int abc_activity_chooser_view = 2130903047;
			
			/// <summary>File: Resources/layout/abc_activity_chooser_view_list_item.xml
			/// Resource ID: 2130903048</summary>
			public const int abc_activity_chooser_view_list_item = 2130903048;
			
			/// <summary>File: Resources/layout/abc_alert_dialog_material.xml
			/// Resource ID: 2130903049</summary>
			public const int abc_alert_dialog_material = 2130903049;
			
			/// <summary>File: Resources/layout/abc_dialog_title_material.xml
			/// Resource ID: 2130903050</summary>
			public const int abc_dialog_title_material = 2130903050;
			
			/// <summary>File: Resources/layout/abc_expanded_menu_layout.xml
			/// Resource ID: 2130903051</summary>
			public const int abc_expanded_menu_layout = 2130903051;
			
			/// <summary>File: Resources/layout/abc_list_menu_item_checkbox.xml
			/// Resource ID: 2130903052</summary>
			public const int abc_list_menu_item_checkbox = 2130903052;
			
			/// <summary>File: Resources/layout/abc_list_menu_item_icon.xml
			/// Resource ID: 2130903053</summary>
			public const int abc_list_menu_item_icon = 2130903053;
			
			/// <summary>File: Resources/layout/abc_list_menu_item_layout.xml
			/// Resource ID: 2130903054</summary>
			public const int abc_list_menu_item_layout = 2130903054;
			
			/// <summary>File: Resources/layout/abc_list_menu_item_radio.xml
			/// Resource ID: 2130903055</summary>
			public const int abc_list_menu_item_radio = 2130903055;
			
			/// <summary>File: Resources/layout/abc_popup_menu_item_layout.xml
			/// Resource ID: 2130903056</summary>
			public const int abc_popup_menu_item_layout = 2130903056;
			
			/// <summary>File: Resources/layout/abc_screen_content_include.xml
			/// Resource ID: 2130903057</summary>
			public const int abc_screen_content_include = 2130903057;
			
			/// <summary>File: Resources/layout/abc_screen_simple.xml
			/// Resource ID: 2130903058</summary>
			public const int abc_screen_simple = 2130903058;
			
			/// <summary>File: Resources/layout/abc_screen_simple_overlay_action_mode.xml
			/// Resource ID: 2130903059</summary>
			public const int abc_screen_simple_overlay_action_mode = 2130903059;
			
			/// <summary>File: Resources/layout/abc_screen_toolbar.xml
			/// Resource ID: 2130903060</summary>
			public const int abc_screen_toolbar = 2130903060;
			
			/// <summary>File: Resources/layout/abc_search_dropdown_item_icons_2line.xml
			/// Resource ID: 2130903061</summary>
			public const int abc_search_dropdown_item_icons_2line = 2130903061;
			
			/// <summary>File: Resources/layout/abc_search_view.xml
			/// Resource ID: 2130903062</summary>
			public const int abc_search_view = 2130903062;
			
			/// <summary>File: Resources/layout/abc_select_dialog_material.xml
			/// Resource ID: 2130903063</summary>
			public const int abc_select_dialog_material = 2130903063;
			
			/// <summary>File: Resources/layout/AccountQRGenerationView.xml
			/// Resource ID: 2130903064</summary>
			public const int AccountQRGenerationView = 2130903064;
			
			/// <summary>File: Resources/layout/Action_Attachment.xml
			/// Resource ID: 2130903065</summary>
			public const int Action_Attachment = 2130903065;
			
			/// <summary>File: Resources/layout/AddAccountUnikIDView.xml
			/// Resource ID: 2130903066</summary>
			public const int AddAccountUnikIDView = 2130903066;
			
			/// <summary>File: Resources/layout/AddContactView.xml
			/// Resource ID: 2130903067</summary>
			public const int AddContactView = 2130903067;
			
			/// <summary>File: Resources/layout/BackUpView.xml
			/// Resource ID: 2130903068</summary>
			public const int BackUpView = 2130903068;
			
			/// <summary>File: Resources/layout/BroadcastActionbar.xml
			/// Resource ID: 2130903069</summary>
			public const int BroadcastActionbar = 2130903069;
			
			/// <summary>File: Resources/layout/BroadcastContact_Row.xml
			/// Resource ID: 2130903070</summary>
			public const int Broadcastcontact_row = 2130903070;
			
			/// <summary>File: Resources/layout/BroadcastDetailedView.xml
			/// Resource ID: 2130903071</summary>
			public const int BroadcastDetailedView = 2130903071;
			
			/// <summary>File: Resources/layout/BroadcastTitleView.xml
			/// Resource ID: 2130903072</summary>
			public const int BroadcastTitleView = 2130903072;
			
			/// <summary>File: Resources/layout/BroadcastView.xml
			/// Resource ID: 2130903073</summary>
			public const int BroadcastView = 2130903073;
			
			/// <summary>File: Resources/layout/CallDialogCustomView.xml
			/// Resource ID: 2130903074</summary>
			public const int CallDialogCustomView = 2130903074;
			
			/// <summary>File: Resources/layout/CallHistory_Row.xml
			/// Resource ID: 2130903075</summary>
			public const int CallHistory_Row = 2130903075;
			
			/// <summary>File: Resources/layout/CallHistoryFragView.xml
			/// Resource ID: 2130903076</summary>
			public const int CallHistoryFragView = 2130903076;
			
			/// <summary>File: Resources/layout/CallinProgress.xml
			/// Resource ID: 2130903077</summary>
			public const int CallinProgress = 2130903077;
			
			/// <summary>File: Resources/layout/CallScreenActionbar.xml
			/// Resource ID: 2130903078</summary>
			public const int CallScreenActionbar = 2130903078;
			
			/// <summary>File: Resources/layout/ChangePasswordView.xml
			/// Resource ID: 2130903079</summary>
			public const int ChangePasswordView = 2130903079;
			
			/// <summary>File: Resources/layout/ChatHistory_Row.xml
			/// Resource ID: 2130903080</summary>
			public const int ChatHistory_Row = 2130903080;
			
			/// <summary>File: Resources/layout/ChatHistoryFragView.xml
			/// Resource ID: 2130903081</summary>
			public const int ChatHistoryFragView = 2130903081;
			
			/// <summary>File: Resources/layout/CheckPinView.xml
			/// Resource ID: 2130903082</summary>
			public const int CheckPinView = 2130903082;
			
			/// <summary>File: Resources/layout/ChooseCountry.xml
			/// Resource ID: 2130903083</summary>
			public const int ChooseCountry = 2130903083;
			
			/// <summary>File: Resources/layout/ChooseCountry_Row.xml
			/// Resource ID: 2130903084</summary>
			public const int ChooseCountryRow = 2130903084;
			
			/// <summary>File: Resources/layout/ContactsFragView.xml
			/// Resource ID: 2130903085</summary>
			public const int ContactsFragView = 2130903085;
			
			/// <summary>File: Resources/layout/CustomGridRow.xml
			/// Resource ID: 2130903086</summary>
			public const int contactslist_row = 2130903086;
			
			/// <summary>File: Resources/layout/ContactsTabOptions.xml
			/// Resource ID: 2130903087</summary>
			public const int ContactsTabOptions = 2130903087;
			
			/// <summary>File: Resources/layout/Conversation_custom_actionbar.xml
			/// Resource ID: 2130903088</summary>
			public const int Conversation_custom_actionbar = 2130903088;
			
			/// <summary>File: Resources/layout/ConversationTabOptions.xml
			/// Resource ID: 2130903089</summary>
			public const int ConversationTabOptions = 2130903089;
			
			/// <summary>File: Resources/layout/ConversationView.xml
			/// Resource ID: 2130903090</summary>
			public const int ConversationView = 2130903090;
			
			/// <summary>File: Resources/layout/CropImage.xml
			/// Resource ID: 2130903091</summary>
			public const int CropImage = 2130903091;
			
			/// <summary>File: Resources/layout/CropSelectorView.xml
			/// Resource ID: 2130903092</summary>
			public const int CropSelectorView = 2130903092;
			
			/// <summary>File: Resources/layout/DashboardContentView.xml
			/// Resource ID: 2130903093</summary>
			public const int DashboardContentView = 2130903093;
			
			/// <summary>File: Resources/layout/DashboardView.xml
			/// Resource ID: 2130903094</summary>
			public const int DashboardView = 2130903094;
			
			/// <summary>File: Resources/layout/design_layout_snackbar.xml
			/// Resource ID: 2130903095</summary>
			public const int design_layout_snackbar = 2130903095;
			
			/// <summary>File: Resources/layout/design_layout_snackbar_include.xml
			/// Resource ID: 2130903096</summary>
			public const int design_layout_snackbar_include = 2130903096;
			
			/// <summary>File: Resources/layout/design_layout_tab_icon.xml
			/// Resource ID: 2130903097</summary>
			public const int design_layout_tab_icon = 2130903097;
			
			/// <summary>File: Resources/layout/design_layout_tab_text.xml
			/// Resource ID: 2130903098</summary>
			public const int design_layout_tab_text = 2130903098;
			
			/// <summary>File: Resources/layout/design_navigation_item.xml
			/// Resource ID: 2130903099</summary>
			public const int design_navigation_item = 2130903099;
			
			/// <summary>File: Resources/layout/design_navigation_item_header.xml
			/// Resource ID: 2130903100</summary>
			public const int design_navigation_item_header = 2130903100;
			
			/// <summary>File: Resources/layout/design_navigation_item_separator.xml
			/// Resource ID: 2130903101</summary>
			public const int design_navigation_item_separator = 2130903101;
			
			/// <summary>File: Resources/layout/design_navigation_item_subheader.xml
			/// Resource ID: 2130903102</summary>
			public const int design_navigation_item_subheader = 2130903102;
			
			/// <summary>File: Resources/layout/design_navigation_menu.xml
			/// Resource ID: 2130903103</summary>
			public const int design_navigation_menu = 2130903103;
			
			/// <summary>File: Resources/layout/Dialling.xml
			/// Resource ID: 2130903104</summary>
			public const int Dialling = 2130903104;
			
			/// <summary>File: Resources/layout/DisplayNameDialogView.xml
			/// Resource ID: 2130903105</summary>
			public const int DisplayNameDialogView = 2130903105;
			
			/// <summary>File: Resources/layout/EmailOTPView.xml
			/// Resource ID: 2130903106</summary>
			public const int EmailOTPView = 2130903106;
			
			/// <summary>File: Resources/layout/emojicon_grid.xml
			/// Resource ID: 2130903107</summary>
			public const int emojicon_grid = 2130903107;
			
			/// <summary>File: Resources/layout/emojicon_item.xml
			/// Resource ID: 2130903108</summary>
			public const int emojicon_item = 2130903108;
			
			/// <summary>File: Resources/layout/emojicons.xml
			/// Resource ID: 2130903109</summary>
			public const int emojicons = 2130903109;
			
			/// <summary>File: Resources/layout/FavouritesFrag.xml
			/// Resource ID: 2130903110</summary>
			public const int FavouritesFragView = 2130903110;
			
			/// <summary>File: Resources/layout/Fileattach_grid_row.xml
			/// Resource ID: 2130903111</summary>
			public const int Fileattach_grid_row = 2130903111;
			
			/// <summary>File: Resources/layout/FileAttachmentMenuView.xml
			/// Resource ID: 2130903112</summary>
			public const int FileAttachmentMenuView = 2130903112;
			
			/// <summary>File: Resources/layout/FileHomeView.xml
			/// Resource ID: 2130903113</summary>
			public const int FileHomeView = 2130903113;
			
			/// <summary>File: Resources/layout/FileSendConfirmation.xml
			/// Resource ID: 2130903114</summary>
			public const int FileSendConfirmation = 2130903114;
			
			/// <summary>File: Resources/layout/FilesFragView.xml
			/// Resource ID: 2130903115</summary>
			public const int FilesFragView = 2130903115;
			
			/// <summary>File: Resources/layout/FilesTabOptions.xml
			/// Resource ID: 2130903116</summary>
			public const int FilesTabOptions = 2130903116;
			
			/// <summary>File: Resources/layout/FileView.xml
			/// Resource ID: 2130903117</summary>
			public const int FileView = 2130903117;
			
			/// <summary>File: Resources/layout/FileViewPager.xml
			/// Resource ID: 2130903118</summary>
			public const int FileViewPager = 2130903118;
			
			/// <summary>File: Resources/layout/ForgotPasswordView.xml
			/// Resource ID: 2130903119</summary>
			public const int ForgotPasswordView = 2130903119;
			
			/// <summary>File: Resources/layout/HomeFragView.xml
			/// Resource ID: 2130903120</summary>
			public const int HomeFragView = 2130903120;
			
			/// <summary>File: Resources/layout/HomeView.xml
			/// Resource ID: 2130903121</summary>
			public const int HomeView = 2130903121;
			
			/// <summary>File: Resources/layout/HomeView_custom_actionbar.xml
			/// Resource ID: 2130903122</summary>
			public const int HomeView_custom_actionbar = 2130903122;
			
			/// <summary>File: Resources/layout/IncomingCall.xml
			/// Resource ID: 2130903123</summary>
			public const int IncomingCall = 2130903123;
			
			/// <summary>File: Resources/layout/ListDateHeaderLayout.xml
			/// Resource ID: 2130903124</summary>
			public const int ListDateHeaderLayout = 2130903124;
			
			/// <summary>File: Resources/layout/ListFragView_Row.xml
			/// Resource ID: 2130903125</summary>
			public const int ListFrag_row = 2130903125;
			
			/// <summary>File: Resources/layout/ListHeader.xml
			/// Resource ID: 2130903126</summary>
			public const int ListHeader = 2130903126;
			
			/// <summary>File: Resources/layout/loading.xml
			/// Resource ID: 2130903127</summary>
			public const int loading = 2130903127;
			
			/// <summary>File: Resources/layout/loadingimage.xml
			/// Resource ID: 2130903128</summary>
			public const int loadingimage = 2130903128;
			
			/// <summary>File: Resources/layout/loadingprogress.xml
			/// Resource ID: 2130903129</summary>
			public const int loadingprogress = 2130903129;
			
			/// <summary>File: Resources/layout/LocationAddressView.xml
			/// Resource ID: 2130903130</summary>
			public const int LocationAddressView = 2130903130;
			
			/// <summary>File: Resources/layout/LocationView.xml
			/// Resource ID: 2130903131</summary>
			public const int LocationView = 2130903131;
			
			/// <summary>File: Resources/layout/MessageAudio.xml
			/// Resource ID: 2130903132</summary>
			public const int MessageAudio = 2130903132;
			
			/// <summary>File: Resources/layout/MessageContact.xml
			/// Resource ID: 2130903133</summary>
			public const int MessageContact = 2130903133;
			
			/// <summary>File: Resources/layout/MessageFile.xml
			/// Resource ID: 2130903134</summary>
			public const int MessageFile = 2130903134;
			
			/// <summary>File: Resources/layout/MessageImage.xml
			/// Resource ID: 2130903135</summary>
			public const int MessageImage = 2130903135;
			
			/// <summary>File: Resources/layout/MessageLocation.xml
			/// Resource ID: 2130903136</summary>
			public const int MessageLocation = 2130903136;
			
			/// <summary>File: Resources/layout/messagereceive.xml
			/// Resource ID: 2130903137</summary>
			public const int MessageReceive = 2130903137;
			
			/// <summary>File: Resources/layout/messagesend.xml
			/// Resource ID: 2130903138</summary>
			public const int MessageSend = 2130903138;
			
			/// <summary>File: Resources/layout/MessageVideo.xml
			/// Resource ID: 2130903139</summary>
			public const int MessageVideo = 2130903139;
			
			/// <summary>File: Resources/layout/navheaderview.xml
			/// Resource ID: 2130903140</summary>
			public const int navheaderview = 2130903140;
			
			/// <summary>File: Resources/layout/New_NoteView.xml
			/// Resource ID: 2130903141</summary>
			public const int New_NoteView = 2130903141;
			
			/// <summary>File: Resources/layout/NewFolderPrompt.xml
			/// Resource ID: 2130903142</summary>
			public const int NewFolderPrompt = 2130903142;
			
			/// <summary>File: Resources/layout/NewSignInView.xml
			/// Resource ID: 2130903143</summary>
			public const int NewSignInView = 2130903143;
			
			/// <summary>File: Resources/layout/Notes_Custom_ActionBar.xml
			/// Resource ID: 2130903144</summary>
			public const int Notes_Custom_ActionBar = 2130903144;
			
			/// <summary>File: Resources/layout/Notes_Row.xml
			/// Resource ID: 2130903145</summary>
			public const int Notes_Row = 2130903145;
			
			/// <summary>File: Resources/layout/NotesFragView.xml
			/// Resource ID: 2130903146</summary>
			public const int NotesFragView = 2130903146;
			
			/// <summary>File: Resources/layout/NotesTabOptions.xml
			/// Resource ID: 2130903147</summary>
			public const int NotesTabOptions = 2130903147;
			
			/// <summary>File: Resources/layout/notification_media_action.xml
			/// Resource ID: 2130903148</summary>
			public const int notification_media_action = 2130903148;
			
			/// <summary>File: Resources/layout/notification_media_cancel_action.xml
			/// Resource ID: 2130903149</summary>
			public const int notification_media_cancel_action = 2130903149;
			
			/// <summary>File: Resources/layout/notification_template_big_media.xml
			/// Resource ID: 2130903150</summary>
			public const int notification_template_big_media = 2130903150;
			
			/// <summary>File: Resources/layout/notification_template_big_media_narrow.xml
			/// Resource ID: 2130903151</summary>
			public const int notification_template_big_media_narrow = 2130903151;
			
			/// <summary>File: Resources/layout/notification_template_lines.xml
			/// Resource ID: 2130903152</summary>
			public const int notification_template_lines = 2130903152;
			
			/// <summary>File: Resources/layout/notification_template_media.xml
			/// Resource ID: 2130903153</summary>
			public const int notification_template_media = 2130903153;
			
			/// <summary>File: Resources/layout/notification_template_part_chronometer.xml
			/// Resource ID: 2130903154</summary>
			public const int notification_template_part_chronometer = 2130903154;
			
			/// <summary>File: Resources/layout/notification_template_part_time.xml
			/// Resource ID: 2130903155</summary>
			public const int notification_template_part_time = 2130903155;
			
			/// <summary>File: Resources/layout/PinDialogPrompt.xml
			/// Resource ID: 2130903156</summary>
			public const int PinDialogPrompt = 2130903156;
			
			/// <summary>File: Resources/layout/PinView.xml
			/// Resource ID: 2130903157</summary>
			public const int PinView = 2130903157;
			
			/// <summary>File: Resources/layout/ProfileFullView.xml
			/// Resource ID: 2130903158</summary>
			public const int ProfileFullView = 2130903158;
			
			/// <summary>File: Resources/layout/ProfilePageView.xml
			/// Resource ID: 2130903159</summary>
			public const int ProfilePageView = 2130903159;
			
			/// <summary>File: Resources/layout/QRGenerationView.xml
			/// Resource ID: 2130903160</summary>
			public const int QRGenerationView = 2130903160;
			
			/// <summary>File: Resources/layout/QuickView.xml
			/// Resource ID: 2130903161</summary>
			public const int QuickView = 2130903161;
			
			/// <summary>File: Resources/layout/RegistrationView.xml
			/// Resource ID: 2130903162</summary>
			public const int RegistrationView = 2130903162;
			
			/// <summary>File: Resources/layout/RestoreAccountView.xml
			/// Resource ID: 2130903163</summary>
			public const int RestoreAccountView = 2130903163;
			
			/// <summary>File: Resources/layout/select_dialog_item_material.xml
			/// Resource ID: 2130903164</summary>
			public const int select_dialog_item_material = 2130903164;
			
			/// <summary>File: Resources/layout/select_dialog_multichoice_material.xml
			/// Resource ID: 2130903165</summary>
			public const int select_dialog_multichoice_material = 2130903165;
			
			/// <summary>File: Resources/layout/select_dialog_singlechoice_material.xml
			/// Resource ID: 2130903166</summary>
			public const int select_dialog_singlechoice_material = 2130903166;
			
			/// <summary>File: Resources/layout/SelectContactActionbar.xml
			/// Resource ID: 2130903167</summary>
			public const int SelectContactActionbar = 2130903167;
			
			/// <summary>File: Resources/layout/SendContactView.xml
			/// Resource ID: 2130903168</summary>
			public const int SendContactView = 2130903168;

			/// <summary>File: Resources/layout/Settings_custom_view.xml
			/// Resource ID: 2130903169</summary>
			public const int Settings_custom_view = 2130903169;
			
			/// <summary>File: Resources/layout/SettingsView.xml
			/// Resource ID: 2130903170</summary>
			public const int SettingsView = 2130903170;
			
			/// <summary>File: Resources/layout/SharesCreationView.xml
			/// Resource ID: 2130903171</summary>
			public const int SharesCreationView = 2130903171;
			
			/// <summary>File: Resources/layout/SharesIntroView.xml
			/// Resource ID: 2130903172</summary>
			public const int SharesIntroView = 2130903172;
			
			/// <summary>File: Resources/layout/SignaturePadView.xml
			/// Resource ID: 2130903173</summary>
			public const int SignaturePadView = 2130903173;
			
			/// <summary>File: Resources/layout/SignUpView.xml
			/// Resource ID: 2130903174</summary>
			public const int SignUpView = 2130903174;
			
			/// <summary>File: Resources/layout/SortLayout.xml
			/// Resource ID: 2130903175</summary>
			public const int SortLayout = 2130903175;
			
			/// <summary>File: Resources/layout/StatusChangingScreen.xml
			/// Resource ID: 2130903176</summary>
			public const int StatusChangingScreen = 2130903176;
			
			/// <summary>File: Resources/layout/support_simple_spinner_dropdown_item.xml
			/// Resource ID: 2130903177</summary>
			public const int support_simple_spinner_dropdown_item = 2130903177;
			
			/// <summary>File: Resources/layout/Transferslist.xml
			/// Resource ID: 2130903178</summary>
			public const int Transferslist = 2130903178;
			
			/// <summary>File: Resources/layout/TransferView_Row.xml
			/// Resource ID: 2130903179</summary>
			public const int TransferView_Row = 2130903179;
			
			/// <summary>File: Resources/layout/UserDetailsView.xml
			/// Resource ID: 2130903180</summary>
			public const int UserDetailsView = 2130903180;
			
			/// <summary>File: Resources/layout/UserStatusListRow.xml
			/// Resource ID: 2130903181</summary>
			public const int UserStatusListRow = 2130903181;
			
			/// <summary>File: Resources/layout/ValidateMobileNumberView.xml
			/// Resource ID: 2130903182</summary>
			public const int ValidateMobileNumberView = 2130903182;
			
			/// <summary>File: Resources/layout/ValidateOTPView.xml
			/// Resource ID: 2130903183</summary>
			public const int ValidateOTPView = 2130903183;
			
			/// <summary>File: Resources/layout/WelcomeView.xml
			/// Resource ID: 2130903184</summary>
			public const int WelcomeView = 2130903184;
			
			/// <summary>File: Resources/layout/zxingscannerlayout.xml
			/// Resource ID: 2130903185</summary>
			public const int zxingscanneractivitylayout = 2130903185;
			
			/// <summary>File: Resources/layout/zxingscannerfragmentlayout.xml
			/// Resource ID: 2130903186</summary>
			public const int zxingscannerfragmentlayout = 2130903186;
			
			/// <summary>File: Resources/layout/BackUpFrag.xml
			/// Resource ID: 2136998154</summary>
			public const int BackUpFrag = 2136998154;
			
			/// <summary>File: Resources/layout/Broadcast.xml
			/// Resource ID: 2136998155</summary>
			public const int Broadcast = 2136998155;
			
			/// <summary>File: Resources/layout/CallInProgress.xml
			/// Resource ID: 2136998156</summary>
			public const int CallInProgress = 2136998156;
			
			/// <summary>File: Resources/layout/ChatHistoryLayout.xml
			/// Resource ID: 2136998157</summary>
			public const int ChatHistoryLayout = 2136998157;
			
			/// <summary>File: Resources/layout/CheckPinActivity.xml
			/// Resource ID: 2136998158</summary>
			public const int CheckPinActivity = 2136998158;
			
			/// <summary>File: Resources/layout/CustomActionBar.xml
			/// Resource ID: 2136998159</summary>
			public const int CustomActionBar = 2136998159;
			
			/// <summary>File: Resources/layout/CustomActionbarLayout.xml
			/// Resource ID: 2136998160</summary>
			public const int CustomActionbarLayout = 2136998160;
			
			/// <summary>File: Resources/layout/Dashboard.xml
			/// Resource ID: 2136998161</summary>
			public const int Dashboard = 2136998161;
			
			/// <summary>File: Resources/layout/DialingLayout.xml
			/// Resource ID: 2136998162</summary>
			public const int DialingLayout = 2136998162;
			
			/// <summary>File: Resources/layout/DistributionDialog.xml
			/// Resource ID: 2136998163</summary>
			public const int DistributionDialog = 2136998163;
			
			/// <summary>File: Resources/layout/FileInfoRow.xml
			/// Resource ID: 2136998164</summary>
			public const int FileInfoRow = 2136998164;
			
			/// <summary>File: Resources/layout/FilesTransfer.xml
			/// Resource ID: 2136998165</summary>
			public const int FilesTransfer = 2136998165;
			
			/// <summary>File: Resources/layout/IncomingcallLayout.xml
			/// Resource ID: 2136998166</summary>
			public const int IncomingcallLayout = 2136998166;
			
			/// <summary>File: Resources/layout/ListItemUserStatus.xml
			/// Resource ID: 2136998167</summary>
			public const int ListItemUserStatus = 2136998167;
			
			/// <summary>File: Resources/layout/Location.xml
			/// Resource ID: 2136998168</summary>
			public const int Location = 2136998168;
			
			/// <summary>File: Resources/layout/NoteDetails.xml
			/// Resource ID: 2136998169</summary>
			public const int NoteDetails = 2136998169;
			
			/// <summary>File: Resources/layout/Password2.xml
			/// Resource ID: 2136998170</summary>
			public const int Password2 = 2136998170;
			
			/// <summary>File: Resources/layout/SideMenuLayoutForFiles.xml
			/// Resource ID: 2136998171</summary>
			public const int SideMenuLayoutForFiles = 2136998171;
			
			/// <summary>File: Resources/layout/SideMenuLayoutForNotes.xml
			/// Resource ID: 2136998172</summary>
			public const int SideMenuLayoutForNotes = 2136998172;
			
			/// <summary>File: Resources/layout/SideMenulayoutformessages.xml
			/// Resource ID: 2136998173</summary>
			public const int SideMenulayoutformessages = 2136998173;
			
			/// <summary>File: Resources/layout/TransferFileHomePage.xml
			/// Resource ID: 2136998174</summary>
			public const int TransferFileHomePage = 2136998174;
			
			/// <summary>File: Resources/layout/Transfer_layout.xml
			/// Resource ID: 2136998175</summary>
			public const int Transfer_layout = 2136998175;
			
			/// <summary>File: Resources/layout/ValidateOTPLayout.xml
			/// Resource ID: 2136998176</summary>
			public const int ValidateOTPLayout = 2136998176;
			
			/// <summary>File: Resources/layout/Welcome.xml
			/// Resource ID: 2136998177</summary>
			public const int Welcome = 2136998177;
			
			/// <summary>File: Resources/layout/actionbar_layout.xml
			/// Resource ID: 2136998178</summary>
			public const int actionbar_layout = 2136998178;
			
			/// <summary>File: Resources/layout/activity_customalertdialogbox.xml
			/// Resource ID: 2136998179</summary>
			public const int activity_customalertdialogbox = 2136998179;
			
			/// <summary>File: Resources/layout/activity_file_options.xml
			/// Resource ID: 2136998180</summary>
			public const int activity_file_options = 2136998180;
			
			/// <summary>File: Resources/layout/activity_profile_page.xml
			/// Resource ID: 2136998181</summary>
			public const int activity_profile_page = 2136998181;
			
			/// <summary>File: Resources/layout/activity_qrgenerate.xml
			/// Resource ID: 2136998182</summary>
			public const int activity_qrgenerate = 2136998182;
			
			/// <summary>File: Resources/layout/activity_settings.xml
			/// Resource ID: 2136998183</summary>
			public const int activity_settings = 2136998183;
			
			/// <summary>File: Resources/layout/activity_share_create.xml
			/// Resource ID: 2136998184</summary>
			public const int activity_share_create = 2136998184;
			
			/// <summary>File: Resources/layout/broadcast_title.xml (its name differs from Broadcast.xml by more than case)
			/// Resource ID: 2136998185</summary>
			public const int broadcast_title = 2136998185;
			
			/// <summary>File: Resources/layout/broadcast_detailedview.xml
			/// Resource ID: 2136998186</summary>
			public const int broadcast_detailedview = 2136998186;
			
			/// <summary>File: Resources/layout/contacts_file_listitems.xml
			/// Resource ID: 2136998187</summary>
			public const int contacts_file_listitems = 2136998187;
			
			/// <summary>File: Resources/layout/contactslayout.xml
			/// Resource ID: 2136998188</summary>
			public const int contactslayout = 2136998188;
			
			/// <summary>File: Resources/layout/conversation_audio_bubble.xml
			/// Resource ID: 2136998189</summary>
			public const int conversation_audio_bubble = 2136998189;
			
			/// <summary>File: Resources/layout/conversation_messagelog.xml
			/// Resource ID: 2136998190</summary>
			public const int conversation_messagelog = 2136998190;
			
			/// <summary>File: Resources/layout/conversation_messagesender_contact.xml
			/// Resource ID: 2136998191</summary>
			public const int conversation_messagesender_contact = 2136998191;
			
			/// <summary>File: Resources/layout/conversationtitleview.xml
			/// Resource ID: 2136998192</summary>
			public const int conversationtitleview = 2136998192;
			
			/// <summary>File: Resources/layout/conversationview.xml
			/// Resource ID: 2136998193</summary>
			public const int conversationview = 2136998193;
			
			/// <summary>File: Resources/layout/convmessage_receiver.xml
			/// Resource ID: 2136998194</summary>
			public const int convmessage_receiver = 2136998194;
			
			/// <summary>File: Resources/layout/convmessage_sender.xml
			/// Resource ID: 2136998195</summary>
			public const int convmessage_sender = 2136998195;
			
			/// <summary>File: Resources/layout/custonActionbar_BroadcastDetailsView.xml
			/// Resource ID: 2136998196</summary>
			public const int custonActionbar_BroadcastDetailsView = 2136998196;
			
			/// <summary>File: Resources/layout/dialog_update.xml
			/// Resource ID: 2136998197</summary>
			public const int dialog_update = 2136998197;
			
			/// <summary>File: Resources/layout/fileimagereceiver.xml
			/// Resource ID: 2136998198</summary>
			public const int fileimagereceiver = 2136998198;
			
			/// <summary>File: Resources/layout/fileoptions.xml
			/// Resource ID: 2136998199</summary>
			public const int fileoptions = 2136998199;
			
			/// <summary>File: Resources/layout/fileotherreceiver.xml
			/// Resource ID: 2136998200</summary>
			public const int fileotherreceiver = 2136998200;
			
			/// <summary>File: Resources/layout/fileslistfragment.xml
			/// Resource ID: 2136998201</summary>
			public const int fileslistfragment = 2136998201;
			
			/// <summary>File: Resources/layout/filevideoreceiver.xml
			/// Resource ID: 2136998202</summary>
			public const int filevideoreceiver = 2136998202;
			
			/// <summary>File: Resources/layout/fragment_gettingstarted.xml
			/// Resource ID: 2136998203</summary>
			public const int fragment_gettingstarted = 2136998203;
			
			/// <summary>File: Resources/layout/list_broadcastcontacts.xml
			/// Resource ID: 2136998204</summary>
			public const int list_broadcastcontacts = 2136998204;
			
			/// <summary>File: Resources/layout/mapimagereceiver.xml
			/// Resource ID: 2136998205</summary>
			public const int mapimagereceiver = 2136998205;
			
			/// <summary>File: Resources/layout/registration_view.xml
			/// Resource ID: 2136998206</summary>
			public const int registration_view = 2136998206;
			
			/// <summary>File: Resources/layout/restore_account.xml
			/// Resource ID: 2136998207</summary>
			public const int restore_account = 2136998207;
			
			/// <summary>File: Resources/layout/sorting_popup_up_or_down.xml
			/// Resource ID: 2136998208</summary>
			public const int sorting_popup_up_or_down = 2136998208;
			
			/// <summary>File: Resources/layout/validate_email_otp.xml
			/// Resource ID: 2136998209</summary>
			public const int validate_email_otp = 2136998209;
			
			/// <summary>File: Resources/layout/SelectContactView.xml
			/// Resource ID: 2136998266</summary>
			public const int SelectContactView = 2136998266;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public class Menu
		{
			
			/// <summary>File: Resources/menu/callhistory_context_menu.xml
			/// Resource ID: 2131689472</summary>
			public const int callhistory_context_menu = 2131689472;
			
			/// <summary>File: Resources/menu/contacts_context_menu.xml
			/// Resource ID: 2131689473</summary>
			public const int contacts_context_menu = 2131689473;
			
			/// <summary>File: Resources/menu/conversation_context_menu.xml
			/// Resource ID: 2131689474</summary>
			public const int conversation_context_menu = 2131689474;
			
			/// <summary>File: Resources/menu/conversation_menu.xml
			/// Resource ID: 2131689475</summary>
			public const int conversation_menu = 2131689475;
			
			/// <summary>File: Resources/menu/Country_Menu.xml
			/// Resource ID: 2131689476</summary>
			public const int Country_Menu = 2131689476;
			
			/// <summary>File: Resources/menu/Enbox_context_menu.xml
			/// Resource ID: 2131689477</summary>
			public const int Enbox_context_menu = 2131689477;
			
			/// <summary>File: Resources/menu/Enbox_menu.xml
			/// Resource ID: 2131689478</summary>
			public const int Enbox_menu = 2131689478;
			
			/// <summary>File: Resources/menu/files_context_menu.xml
			/// Resource ID: 2131689479</summary>
			public const int files_context_menu = 2131689479;
			
			/// <summary>File: Resources/menu/filter_options_contacts.xml
			/// Resource ID: 2131689480</summary>
			public const int filter_options_contacts = 2131689480;
			
			/// <summary>File: Resources/menu/filter_options_menu.xml
			/// Resource ID: 2131689481</summary>
			public const int filter_options_menu = 2131689481;
			
			/// <summary>File: Resources/menu/history_context_menu.xml
			/// Resource ID: 2131689482</summary>
			public const int history_context_menu = 2131689482;
			
			/// <summary>File: Resources/menu/main.xml
			/// Resource ID: 2131689483</summary>
			public const int main = 2131689483;
			
			/// <summary>File: Resources/menu/notedetailmenu.xml
			/// Resource ID: 2131689484</summary>
			public const int notedetailmenu = 2131689484;
			
			/// <summary>File: Resources/menu/notemenu.xml
			/// Resource ID: 2131689485</summary>
			public const int notemenu = 2131689485;
			
			/// <summary>File: Resources/menu/notes_context_menu.xml
			/// Resource ID: 2131689486</summary>
			public const int notes_context_menu = 2131689486;
			
			/// <summary>File: Resources/menu/UploadMenu.xml
			/// Resource ID: 2131689487</summary>
			public const int UploadMenu = 2131689487;
			
			/// <summary>File: Resources/menu/userstatus_context_menu.xml
			/// Resource ID: 2131689488</summary>
			public const int userstatus_context_menu = 2131689488;
			
			/// <summary>File: Resources/menu/actionbar_selecteditem.xml
			/// Resource ID: 2136998210</summary>
			public const int actionbar_selecteditem = 2136998210;
			
			/// <summary>File: Resources/menu/chat_menu.xml
			/// Resource ID: 2136998211</summary>
			public const int chat_menu = 2136998211;
			
			/// <summary>File: Resources/menu/chathistory.xml
			/// Resource ID: 2136998212</summary>
			public const int chathistory = 2136998212;
			
			/// <summary>File: Resources/menu/context_menu.xml
			/// Resource ID: 2136998213</summary>
			public const int context_menu = 2136998213;
			
			/// <summary>File: Resources/menu/file_manager_actions.xml
			/// Resource ID: 2136998214</summary>
			public const int file_manager_actions = 2136998214;
			
			/// <summary>File: Resources/menu/sorting_menu_transfer.xml
			/// Resource ID: 2136998215</summary>
			public const int sorting_menu_transfer = 2136998215;
			
			/// <summary>File: Resources/menu/tool_menu.xml
			/// Resource ID: 2136998216</summary>
			public const int tool_menu = 2136998216;
			
			/// <summary>File: Resources/menu/contacts_selection_menu.xml
			/// Resource ID: 2136998267</summary>
			public const int contacts_selection_menu = 2136998267;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public class Raw
		{
			
			/// <summary>File: Resources/raw/beep.mp3
			/// Resource ID: 2131099648</summary>
			public const int beep = 2131099648;
			
			/// <summary>File: Resources/raw/busy.mp3
			/// Resource ID: 2131099649</summary>
			public const int busy = 2131099649;
			
			/// <summary>File: Resources/raw/connecting.mp3
			/// Resource ID: 2131099650</summary>
			public const int connecting = 2131099650;
			
			/// <summary>File: Resources/raw/CountryCodes.txt
			/// Resource ID: 2131099651</summary>
			public const int CountryCodes = 2131099651;
			
			/// <summary>File: Resources/raw/endcall.mp3
			/// Resource ID: 2131099652</summary>
			public const int endcall = 2131099652;
			
			/// <summary>File: Resources/raw/networklost.mp3
			/// Resource ID: 2131099653</summary>
			public const int networklost = 2131099653;
			
			/// <summary>File: Resources/raw/rejectcall.mp3
			/// Resource ID: 2131099654</summary>
			public const int rejectcall = 2131099654;
			
			/// <summary>File: Resources/raw/ring.mp3
			/// Resource ID: 2131099655</summary>
			public const int ring = 2131099655;
			
			/// <summary>File: Resources/raw/ringback.mp3
			/// Resource ID: 2131099656</summary>
			public const int ringback = 2131099656;
			
			/// <summary>File: Resources/raw/ringtone.mp3
			/// Resource ID: 2131099657</summary>
			public const int ringtone = 2131099657;
			
			/// <summary>File: Resources/raw/waitingcall.mp3
			/// Resource ID: 2131099658</summary>
			public const int waitingcall = 2131099658;
			
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw()
			{
			}
		}
		
		public class String
		{

			/// <summary>File: Resources/values/strings.xml</summary>
			public const int rest_base_address = 2131558400;

			/// <summary>File: Resources/values/strings.xml</summary>
			public const int xmpp_domain = 2131558401;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230772</summary>
			public const int ApplicationName = 2131230772;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230771</summary>
			public const int Hello = 2131230771;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230804</summary>
			public const int Notifications = 2131230804;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230806</summary>
			public const int Themes = 2131230806;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230752</summary>
			public const int abc_action_bar_home_description = 2131230752;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230753</summary>
			public const int abc_action_bar_home_description_format = 2131230753;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230754</summary>
			public const int abc_action_bar_home_subtitle_description_format = 2131230754;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230755</summary>
			public const int abc_action_bar_up_description = 2131230755;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230756</summary>
			public const int abc_action_menu_overflow_description = 2131230756;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230757</summary>
			public const int abc_action_mode_done = 2131230757;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230758</summary>
			public const int abc_activity_chooser_view_see_all = 2131230758;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230759</summary>
			public const int abc_activitychooserview_choose_application = 2131230759;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230760</summary>
			public const int abc_search_hint = 2131230760;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230761</summary>
			public const int abc_searchview_description_clear = 2131230761;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230762</summary>
			public const int abc_searchview_description_query = 2131230762;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230763</summary>
			public const int abc_searchview_description_search = 2131230763;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230764</summary>
			public const int abc_searchview_description_submit = 2131230764;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230765</summary>
			public const int abc_searchview_description_voice = 2131230765;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230766</summary>
			public const int abc_shareactionprovider_share_with = 2131230766;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230767</summary>
			public const int abc_shareactionprovider_share_with_application = 2131230767;
			
			/// <summary>File: Resources/values/abc_strings.xml
			/// Resource ID: 2131230768</summary>
			public const int abc_toolbar_collapse_description = 2131230768;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230807</summary>
			public const int about = 2131230807;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230802</summary>
			public const int account = 2131230802;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230773</summary>
			public const int app_name = 2131230773;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230751</summary>
			public const int appbar_scrolling_view_behavior = 2131230751;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230749</summary>
			public const int auth_google_play_services_client_facebook_display_name = 2131230749;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230748</summary>
			public const int auth_google_play_services_client_google_display_name = 2131230748;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230828</summary>
			public const int btn_existinguser = 2131230828;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230827</summary>
			public const int btn_newuser = 2131230827;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230836</summary>
			public const int btn_next = 2131230836;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230880</summary>
			public const int btn_submit = 2131230880;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230848</summary>
			public const int btnbrowse = 2131230848;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230816</summary>
			public const int btncancel = 2131230816;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230898</summary>
			public const int btndeletebroadcast = 2131230898;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230897</summary>
			public const int btnedit = 2131230897;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230847</summary>
			public const int btnscan = 2131230847;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230815</summary>
			public const int btnsend = 2131230815;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230803</summary>
			public const int chatCallSettings = 2131230803;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230741</summary>
			public const int common_google_play_services_api_unavailable_text = 2131230741;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230727</summary>
			public const int common_google_play_services_enable_button = 2131230727;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230726</summary>
			public const int common_google_play_services_enable_text = 2131230726;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230725</summary>
			public const int common_google_play_services_enable_title = 2131230725;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230724</summary>
			public const int common_google_play_services_install_button = 2131230724;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230722</summary>
			public const int common_google_play_services_install_text_phone = 2131230722;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230723</summary>
			public const int common_google_play_services_install_text_tablet = 2131230723;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230721</summary>
			public const int common_google_play_services_install_title = 2131230721;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230736</summary>
			public const int common_google_play_services_invalid_account_text = 2131230736;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230735</summary>
			public const int common_google_play_services_invalid_account_title = 2131230735;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230734</summary>
			public const int common_google_play_services_network_error_text = 2131230734;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230733</summary>
			public const int common_google_play_services_network_error_title = 2131230733;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230720</summary>
			public const int common_google_play_services_notification_ticker = 2131230720;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230745</summary>
			public const int common_google_play_services_restricted_profile_text = 2131230745;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230744</summary>
			public const int common_google_play_services_restricted_profile_title = 2131230744;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230743</summary>
			public const int common_google_play_services_sign_in_failed_text = 2131230743;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230742</summary>
			public const int common_google_play_services_sign_in_failed_title = 2131230742;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230750</summary>
			public const int common_google_play_services_unknown_issue = 2131230750;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230738</summary>
			public const int common_google_play_services_unsupported_text = 2131230738;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230737</summary>
			public const int common_google_play_services_unsupported_title = 2131230737;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230739</summary>
			public const int common_google_play_services_update_button = 2131230739;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230729</summary>
			public const int common_google_play_services_update_text = 2131230729;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230728</summary>
			public const int common_google_play_services_update_title = 2131230728;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230732</summary>
			public const int common_google_play_services_updating_text = 2131230732;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230731</summary>
			public const int common_google_play_services_updating_title = 2131230731;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230730</summary>
			public const int common_google_play_services_wear_update_text = 2131230730;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230740</summary>
			public const int common_open_on_phone = 2131230740;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230746</summary>
			public const int common_signin_button_text = 2131230746;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230747</summary>
			public const int common_signin_button_text_long = 2131230747;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230809</summary>
			public const int contactteam = 2131230809;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230873</summary>
			public const int email = 2131230873;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230793</summary>
			public const int incall_notif_Dial = 2131230793;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230794</summary>
			public const int incall_notif_Incoming = 2131230794;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230792</summary>
			public const int incall_notif_MissedCall = 2131230792;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230795</summary>
			public const int incall_notif_active = 2131230795;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230770</summary>
			public const int library_name = 2131230770;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230800</summary>
			public const int moreSettinghead = 2131230800;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230868</summary>
			public const int notification_register_failure = 2131230868;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230867</summary>
			public const int notification_registered = 2131230867;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230866</summary>
			public const int notification_started = 2131230866;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230823</summary>
			public const int perm_read = 2131230823;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230824</summary>
			public const int perm_read_label = 2131230824;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230805</summary>
			public const int privacy = 2131230805;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230801</summary>
			public const int profile = 2131230801;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230875</summary>
			public const int pwd = 2131230875;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230797</summary>
			public const int quickSettinghead = 2131230797;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230796</summary>
			public const int setting = 2131230796;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230808</summary>
			public const int smfaq = 2131230808;

			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230769</summary>
			public const int status_bar_notification_info_overflow = 2131230769;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230888</summary>
			public const int strOk = 2131230888;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230837</summary>
			public const int str_devicename = 2131230837;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230839</summary>
			public const int str_domain = 2131230839;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230876</summary>
			public const int str_email = 2131230876;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230835</summary>
			public const int str_joinimg = 2131230835;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230885</summary>
			public const int str_mobilenuminfo = 2131230885;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230832</summary>
			public const int str_orimg = 2131230832;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230887</summary>
			public const int str_plus = 2131230887;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230833</summary>
			public const int str_sh1img = 2131230833;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230834</summary>
			public const int str_sh2img = 2131230834;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230831</summary>
			public const int str_shareintrd = 2131230831;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230838</summary>
			public const int str_teamurl = 2131230838;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230826</summary>
			public const int str_welcome = 2131230826;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230829</summary>
			public const int straccountnotexists = 2131230829;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230850</summary>
			public const int stracntqr = 2131230850;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230849</summary>
			public const int stracntqrinfo = 2131230849;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230811</summary>
			public const int straction_submit = 2131230811;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230813</summary>
			public const int straction_submit_short = 2131230813;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230856</summary>
			public const int straddaccount = 2131230856;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230854</summary>
			public const int straddaccountoptions = 2131230854;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230774</summary>
			public const int strappinfo = 2131230774;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230825</summary>
			public const int strautouploadfiles = 2131230825;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230844</summary>
			public const int strbackup = 2131230844;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230840</summary>
			public const int strbackupinfo = 2131230840;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230896</summary>
			public const int strbroadcastinfo = 2131230896;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230893</summary>
			public const int strbroadcasttitle = 2131230893;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230782</summary>
			public const int strcall = 2131230782;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230790</summary>
			public const int strcallduration = 2131230790;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230865</summary>
			public const int strchange = 2131230865;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230889</summary>
			public const int strchangemobileno = 2131230889;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230861</summary>
			public const int strchangepassinfo = 2131230861;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230891</summary>
			public const int strcontactname = 2131230891;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230843</summary>
			public const int strcontinue = 2131230843;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230895</summary>
			public const int strcreate = 2131230895;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230853</summary>
			public const int strdisplaynamehint = 2131230853;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230822</summary>
			public const int strdownloads = 2131230822;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230870</summary>
			public const int stremail = 2131230870;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230859</summary>
			public const int stremailId = 2131230859;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230787</summary>
			public const int strendcall = 2131230787;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230882</summary>
			public const int strenterOTP = 2131230882;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230855</summary>
			public const int strenterunikid = 2131230855;

			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230890</summary>
			public const int strforgotpassword = 2131230890;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230777</summary>
			public const int strhelp = 2131230777;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230841</summary>
			public const int strmaspwd = 2131230841;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230781</summary>
			public const int strmessage = 2131230781;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230858</summary>
			public const int strmobileno = 2131230858;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230886</summary>
			public const int strmobilenum = 2131230886;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230788</summary>
			public const int strmute = 2131230788;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230857</summary>
			public const int strname = 2131230857;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230775</summary>
			public const int strnamehint = 2131230775;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230894</summary>
			public const int strnewbroadcast = 2131230894;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230863</summary>
			public const int strnewpwd = 2131230863;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230783</summary>
			public const int strnochathistory = 2131230783;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230780</summary>
			public const int strnocontacts = 2131230780;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230817</summary>
			public const int strnonotesexist = 2131230817;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230862</summary>
			public const int stroldpwd = 2131230862;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230871</summary>
			public const int strotp = 2131230871;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230776</summary>
			public const int strpasswordhint = 2131230776;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230810</summary>
			public const int strpin = 2131230810;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230814</summary>
			public const int strprompt_pin = 2131230814;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230812</summary>
			public const int strprompt_repin = 2131230812;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230892</summary>
			public const int strprovidetitle = 2131230892;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230830</summary>
			public const int strregister = 2131230830;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230842</summary>
			public const int strremaspwd = 2131230842;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230864</summary>
			public const int strrenewpwd = 2131230864;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230884</summary>
			public const int strresend = 2131230884;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230846</summary>
			public const int strrestoremsg = 2131230846;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230820</summary>
			public const int strretainfiles = 2131230820;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230860</summary>
			public const int strsendlocation = 2131230860;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230819</summary>
			public const int strsh_enble_mode = 2131230819;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230852</summary>
			public const int strshare = 2131230852;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230818</summary>
			public const int strshtime = 2131230818;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230778</summary>
			public const int strsignin = 2131230778;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230869</summary>
			public const int strsignup = 2131230869;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230845</summary>
			public const int strskip = 2131230845;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230786</summary>
			public const int strspeaker = 2131230786;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230779</summary>
			public const int strtakesnap = 2131230779;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230851</summary>
			public const int strupdate = 2131230851;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230821</summary>
			public const int struploads = 2131230821;

			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2131230899</summary>
			public const int struserName = 2131230899;

			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230789</summary>
			public const int strusername = 2131230789;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230872</summary>
			public const int strvalidate = 2131230872;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230883</summary>
			public const int strverify = 2131230883;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230784</summary>
			public const int strwritemessage = 2131230784;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230799</summary>
			public const int tgAutoSave = 2131230799;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230798</summary>
			public const int tgNotify = 2131230798;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230877</summary>
			public const int tv_firstname = 2131230877;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230878</summary>
			public const int tv_lastname = 2131230878;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230879</summary>
			public const int tv_renterpwd = 2131230879;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230791</summary>
			public const int tvnocallhistory = 2131230791;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230785</summary>
			public const int unread_messages = 2131230785;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230874</summary>
			public const int username = 2131230874;
			
			/// <summary>File: Resources/values/appstrings.xml
			/// Resource ID: 2131230881</summary>
			public const int validateinfo = 2131230881;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2136998217</summary>
			public const int AppName = 2136998217;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2136998218</summary>
			public const int app_service_name = 2136998218;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2136998219</summary>
			public const int notif_incall_dial = 2136998219;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2136998220</summary>
			public const int notif_incall_incall = 2136998220;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2136998221</summary>
			public const int notif_incall_incoming = 2136998221;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2136998222</summary>
			public const int notif_incall_missedcall = 2136998222;
			
			/// <summary>File: Resources/values/strings.xml
			/// Resource ID: 2136998223</summary>
			public const int pa = 2136998223;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
