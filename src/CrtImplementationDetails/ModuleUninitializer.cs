/*
 * Keeps one shared stack of EventHandler callbacks that run when the current AppDomain unloads or
 * the process exits. The static constructor creates the lock and then the single instance, whose
 * constructor subscribes SingletonDomainUnload to both events. AddHandler pushes callbacks and
 * SingletonDomainUnload runs them, both while holding the same static lock.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
	internal class ModuleUninitializer : Stack
	{
		internal static ModuleUninitializer _ModuleUninitializer;

		/// <summary>
		/// Lock shared by AddHandler and SingletonDomainUnload, so a push from another thread
		/// cannot interleave with the enumeration of the stack.
		/// </summary>
		private static object @lock;

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler value = this.SingletonDomainUnload;
			AppDomain.CurrentDomain.DomainUnload += value;
			AppDomain.CurrentDomain.ProcessExit += value;
		}

		[SecurityCritical]
		[PrePrepareMethod]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool flag = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// The ref overload sets flag only once the lock is actually taken, so the finally
				// block releases it only when it was acquired.
				Monitor.Enter(ModuleUninitializer.@lock, ref flag);
				IEnumerator enumerator = this.GetEnumerator();
				try
				{
					// A Stack enumerates from the top, so handlers run in reverse order of
					// registration: the last one added runs first.
					while (enumerator.MoveNext())
					{
						((EventHandler)enumerator.Current)(source, arguments);
					}
				}
				finally
				{
					IDisposable disposable;
					if ((disposable = (enumerator as IDisposable)) != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool flag = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(ModuleUninitializer.@lock, ref flag);
				// Prepares the delegate ahead of time so that it can be invoked from the prepared
				// unload path.
				RuntimeHelpers.PrepareDelegate(handler);
				this.Push(handler);
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}

		[SecurityCritical]
		static ModuleUninitializer()
		{
			ModuleUninitializer.@lock = new object();
			ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
		}
	}
}
