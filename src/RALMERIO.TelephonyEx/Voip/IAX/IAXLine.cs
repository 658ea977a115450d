/*
 * Holds the state of one numbered call line and forwards call actions for it to the native IAX
 * functions. To build dial strings, the line reads its user, password and server from the owning
 * IAXLines host. Status, direction, parties and timing are written through internal setters from
 * within the assembly and read publicly.
 */
using Android.Runtime;
using System;


namespace RALMERIO.TelephonyEx.Voip.IAX
{
	public class IAXLine
	{

		#region Fields
		/// <summary>
		/// Fills as user:password@server/number; for example, user a, password b, server s and
		/// number 100 give a:b@s/100.
		/// </summary>
		public const string CALLFORMAT = "{0}:{1}@{2}/{3}";

		private int FLineNumber;

		private bool FActive;

		private CallDirection FDirection;

		private CallStatus FStatus;

		private string FRemote;

		private string FRemoteName;

		private string FLocal;

		private string FLocalContext;

		private IAXLines FCollection;

		private int FCallTime;

		private int FCallStartTime;

		#endregion

		#region Constructors

		/// <summary>
		/// The line starts idle with csNone and empty strings; direction and call start time keep
		/// their default values.
		/// </summary>
		public IAXLine(IAXLines collection, int lineNumber)
	  {
	  	FLineNumber = lineNumber;
	  	FActive=false;
	  	FRemote = string.Empty;
	  	FRemoteName=string.Empty;
	  	FLocal = string.Empty;
	  	FLocalContext=string.Empty;
	  	FStatus = CallStatus.csNone;
	  	FCollection=collection;
	  	FCallTime = 0;
	  }
		#endregion
		

		
		#region Public and internal
    /// <summary>
    /// If formatting throws a FormatException, the exception is caught and nothing is dialed.
    /// </summary>
    public void MakeCall(string number)
    {
    	try
    	{
    		string dialString = string.Format(CALLFORMAT, FCollection.Host.User, FCollection.Host.Password, FCollection.Host.Server, number);
    		TorbeNix.Droid.MyApplication.IaxFunctions.Call(dialString);
    	}
    	catch(FormatException e)
    	{
    		
    	}
    }
    
    /// <summary>
    /// Only the cause code is passed, not this line's number, unlike AnswerCall and TransferCall.
    /// </summary>
    public void DropCall(int causecode)
    {
    	TorbeNix.Droid.MyApplication.IaxFunctions.Dump_call(causecode);    	
    }
    
    public void AnswerCall()
    {    	
    	TorbeNix.Droid.MyApplication.IaxFunctions.Answer_call(this.FLineNumber) ;    	
    }
    
    /// <summary>
    /// The digit goes to the native layer with no line number attached.
    /// </summary>
    public void SendDTMF(byte digit)
    {
    	TorbeNix.Droid.MyApplication.IaxFunctions.Send_dtmf(digit);
    }
    
    public void TransferCall(string number)
    {
    	TorbeNix.Droid.MyApplication.IaxFunctions.Blind_transfer_call(FLineNumber, number);
    }


    #endregion

		#region Properties
    internal int CallStartTime
    {
			get{return FCallStartTime;}
			set{FCallStartTime = value;}      
    }
    
    public int CallTime
    {
			get{return FCallTime;}
			internal set{FCallTime = value;}      
    }
    
		public int Id
		{
			get{return FLineNumber;}
		}
		
    public CallStatus CallStatus
    {
			get{return FStatus;}
			internal set{FStatus = value;}      
    }
    
    public bool Active
    {
			get{return FActive;}
			internal set{FActive = value;}      
    }
    
    public CallDirection CallDirection
    {
			get{return FDirection;}
			internal set{FDirection = value;}      
    }
    
    public string Remote
    {
			get{return FRemote;}
			internal set{FRemote = value;}      
    }
    
    public string RemoteName
    {
			get{return FRemoteName;}
			internal set{FRemoteName = value;}      
    }
    
    public string Local
    {
			get{return FLocal;}
			internal set{FLocal = value;}      
    }
    
		public string LocalContext
    {
			get{return FLocalContext;}
			internal set{FLocalContext = value;}      
    }
		#endregion
	}

}
