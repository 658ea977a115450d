// Stand-in for Android.OS threading (Looper, Handler) and Java.Lang.Runnable: one main looper thread with a SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public sealed partial class Looper
	{
		static Looper main;
		readonly List<(long due, long seq, Action act, object token)> queue = new List<(long, long, Action, object)>();
		readonly object gate = new object();
		readonly Thread thread;
		long seq;
		int busy;

		public static Looper MainLooper
		{
			get
			{
				if (main == null)
					lock (typeof(Looper))
						if (main == null)
							main = new Looper();
				return main;
			}
		}

		public bool IsCurrentThread => Thread.CurrentThread == thread;

		Looper()
		{
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		static long Now => System.Environment.TickCount64;

		internal void Post(Action act, long delayMs = 0, object token = null)
		{
			lock (gate)
			{
				queue.Add((Now + Math.Max(0, delayMs), seq++, act, token));
				queue.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
				Monitor.PulseAll(gate);
			}
		}

		internal void Remove(object token)
		{
			lock (gate)
				queue.RemoveAll(q => q.token != null && q.token.Equals(token));
		}

		/// <summary>True when nothing is running and nothing is due now.</summary>
		internal bool Idle
		{
			get
			{
				lock (gate)
					return busy == 0 && (queue.Count == 0 || queue[0].due > Now);
			}
		}

		void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new MainSynchronizationContext(this));
			while (true)
			{
				Action act;
				lock (gate)
				{
					while (queue.Count == 0 || queue[0].due > Now)
					{
						var wait = queue.Count == 0 ? Timeout.Infinite : (int)Math.Max(1, queue[0].due - Now);
						Monitor.Wait(gate, wait);
					}
					act = queue[0].act;
					queue.RemoveAt(0);
					busy++;
				}
				try
				{
					act();
				}
				catch (Exception e)
				{
					Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: main " + e);
					Android.App.Host.Crashed(e);
				}
				finally
				{
					lock (gate)
						busy--;
				}
			}
		}

		/// <summary>Runs the function on the main thread and waits for its result.</summary>
		internal T Invoke<T>(Func<T> f)
		{
			if (IsCurrentThread)
				return f();
			T result = default(T);
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try { result = f(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}
	}

	sealed class MainSynchronizationContext : SynchronizationContext
	{
		readonly Looper looper;

		public MainSynchronizationContext(Looper looper)
		{
			this.looper = looper;
		}

		public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

		public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => { d(state); return 0; });

		public override SynchronizationContext CreateCopy() => this;
	}

	public partial class Handler : Java.Lang.Object
	{
		readonly Looper looper;

		/// <summary>
		/// Unlike Android, where a Handler made without a looper takes the current thread's looper
		/// and throws if that thread has none, this stub always takes the main looper.
		/// </summary>
		public Handler() : this(Looper.MainLooper)
		{
		}

		public Handler(Looper looper)
		{
			this.looper = looper ?? Looper.MainLooper;
		}

		/// <summary>
		/// The action is queued without a token, so RemoveCallbacks(action) cannot take it back
		/// here, while in Xamarin.Android it can remove an action posted this way.
		/// </summary>
		public bool Post(Action action)
		{
			looper.Post(action);
			return true;
		}

		public bool Post(Java.Lang.IRunnable runnable) => PostDelayed(runnable, 0);

		public bool PostDelayed(Action action, long delayMillis)
		{
			looper.Post(action, delayMillis, action);
			return true;
		}

		public bool PostDelayed(Action action, TimeSpan delay) => PostDelayed(action, (long)delay.TotalMilliseconds);

		public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis)
		{
			looper.Post(runnable.Run, delayMillis, runnable);
			return true;
		}

		public void RemoveCallbacks(Action action) => looper.Remove(action);

		public void RemoveCallbacks(Java.Lang.IRunnable runnable) => looper.Remove(runnable);

		/// <summary>
		/// A null token removes nothing here, since only entries with a non-null equal token are
		/// dropped; Android's RemoveCallbacksAndMessages(null) removes every pending callback and
		/// message.
		/// </summary>
		public void RemoveCallbacksAndMessages(Java.Lang.Object token) => looper.Remove(token);
	}
}

namespace Java.Lang
{
	public interface IRunnable
	{
		void Run();
	}

	public partial class Runnable : Object, IRunnable
	{
		readonly Action action;

		public Runnable(Action action)
		{
			this.action = action;
		}

		public virtual void Run() => action?.Invoke();
	}
}
