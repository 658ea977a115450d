/*
 * Declares the operations an IAX client exposes. These are setup and shutdown, codec and audio
 * device selection, and event delivery through a callback or the EventReceived event. They also
 * cover registration, calls (placing, answering, selecting, transferring and dropping them), DTMF,
 * sound playback and text encryption.
 */
using System;


namespace RALMERIO.TelephonyEx.Voip.IAX
{
    public interface IIAXFunctions
    {

        int Set_cipher_type(int type);

        /* configuration functions */
		int Initialize(int calls, int sampRate, int bufferSize);

		void Shutdown();


		void Set_formats(int preferred, int allowed);

		void Silence_threshold(double thr);

        /// <summary>
        /// All five arguments are ref, so the implementation can overwrite the caller's pointer and
        /// integers in place.
        /// </summary>
        int Audio_devices_get(ref IntPtr devs, ref int nDevs, ref int input, ref int output, ref int ring);

        int Audio_devices_set(int input, int output, int ring);


        void Event_callback(iaxc_event_callback_t func);



        event OnIAXEventDelegate EventReceived;



        int Start_processing_thread { get;}

        int Stop_processing_thread { get; }

		int Register(string user, string pass, string host);

		int Unregister(int id);

		void Call(string number);

		int Select_call(int callNo);

		void Free_event(IntPtr e);

		void Dump_call(int causecode);

		void Test_mode(bool tm);

		int Mute_mode(int enable);

		void Answer_call(int callNo) ;

		void Callerid(string name, string number);

		void Dump_all_calls();

		void Send_dtmf(byte digit);

		IntPtr Version(IntPtr version);

		void Blind_transfer_call(int callNo, string number);

		int Play_sound(string file);

		int Stop_sound();

		void Debug_iax_set(bool debug);

		int Filepath(string fpath);


        int Encrypt_text(byte[] imsg, byte[] omsg, int inlen, byte[] salt);

        int Decrypt_text(byte[] imsg, byte[] omsg, int inlen, byte[] salt);

        string ReadBytes(string resourceName, int repeat);

        int Callback(iaxc_event e);

		int SetAudioPlayer(int type);
    }
}
