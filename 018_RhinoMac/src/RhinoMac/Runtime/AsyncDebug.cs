/*
 * Routes Eto's AsyncInvoke and SynchronizationContext Post/Send onto the macOS main thread by
 * wrapping each callback in a registered NSObject subclass and sending it
 * performSelectorOnMainThread:withObject:waitUntilDone: with the Apply selector. Register installs
 * both the custom application handler and the context for the calling thread. Asynchronous
 * dispatchers pin themselves with a GCHandle until the main thread calls Apply, which runs the
 * callback once, clears it and frees the handle. Send uses an unpinned dispatcher, waits for it to
 * finish, then disposes it.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;

using Eto;
using Eto.Forms;
using Eto.Mac.Forms;

using Foundation;
using ObjCRuntime;


namespace RhinoMac.Runtime
{
	internal static class AsyncDebug
	{
		/// <summary>
		/// Aliases objc_msgSend with the argument layout of
		/// performSelectorOnMainThread:withObject:waitUntilDone:, which is the receiver, the
		/// selector, the selector to perform, its object argument and the wait flag.
		/// </summary>
		[DllImport ("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, bool arg3);

		/// <summary>
		/// Sends a message to the superclass implementation, so Dealloc below can hand dealloc on
		/// to NSObject rather than to this override.
		/// </summary>
		[DllImport ("/usr/lib/libobjc.dylib", EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		static IntPtr PerformSelectorOnMainThreadWithObjectWaitUntilDoneHandle = Selector.GetHandle ("performSelectorOnMainThread:withObject:waitUntilDone:");

		internal static void Register (Eto.Platform platform)
		{
			platform.Add<Application.IHandler>(() => new CustomAsyncApplicationHandler());
			SynchronizationContext.SetSynchronizationContext (new CustomSyncContext ());
		}

		internal class CustomAsyncApplicationHandler : ApplicationHandler, Application.IHandler {
			void Application.IHandler.AsyncInvoke (Action action)
			{
				var d = new NSAsyncActionDispatcher (action);
				// The dispatcher is both receiver and argument, and false returns at once, so the
				// GCHandle taken in the constructor is the only thing that keeps it alive until
				// Apply runs.
				void_objc_msgSend_IntPtr_IntPtr_bool (d.Handle, PerformSelectorOnMainThreadWithObjectWaitUntilDoneHandle, NSDispatcher.ApplyHandle, d.Handle, false);
			}
		}

		internal abstract class NSDispatcher : NSObject {
			protected NSDispatcher ()
			{
				// Marks the object as a managed subclass rather than a direct binding of NSObject.
				IsDirectBinding = false;
			}

			[Export (ApplySelectorName)]
			[Preserve (Conditional = true)]
			public abstract void Apply ();

			/// <summary>
			/// The Export attribute above and ApplyHandle both use this name, so the selector that
			/// is performed resolves to the overridden Apply.
			/// </summary>
			public const string ApplySelectorName = "RhinoMac_xamarinApplySelector";

			public readonly static IntPtr ApplyHandle = Selector.GetHandle (ApplySelectorName);
		}

		internal abstract class NSAsyncDispatcher : NSDispatcher {
			readonly GCHandle gch;
			bool isApplied;

			protected abstract string GetMethodInfo ();

			protected NSAsyncDispatcher ()
			{
				// After Post or AsyncInvoke returns, no managed reference to the dispatcher
				// remains, so this handle keeps it reachable until Apply frees it.
				gch = GCHandle.Alloc (this);
			}

			public override void Apply ()
			{
				gch.Free ();
				isApplied = true;
			}

			protected override void Dispose (bool disposing)
			{
				// Disposing before Apply would release the object while its main-thread call is
				// still queued, so this throws and names the pending callback.
				if (!isApplied)
					throw new InvalidOperationException (
						"Incorrect dispose of NSAsyncDispatcher when it has not yet been applied. " +
						GetMethodInfo ());

				base.Dispose (disposing);
			}

			[Export ("dealloc")]
			public void Dealloc ()
			{
				if (!isApplied)
					throw new InvalidOperationException (
						"Incorrect dealloc of NSAsyncDispatcher when it has not yet been applied. " +
						GetMethodInfo ());

				// Reached only after Apply has run, and it passes dealloc to the superclass.
				void_objc_msgSendSuper (SuperHandle, Selector.GetHandle ("dealloc"));
			}
		}

		[Register ("__RhinoMac_NSAsyncActionDispatcher")]
		internal sealed class NSAsyncActionDispatcher : NSAsyncDispatcher
		{
			Action action;

			public NSAsyncActionDispatcher (Action action)
			{
				if (action == null)
					throw new ArgumentNullException ("action");

				this.action = action;
			}

			protected override string GetMethodInfo ()
			{
				if (action == null)
					return "Action is null";

				return string.Format ("Method: {0}.{1}, Target: {2}",
					action.Method?.ReflectedType?.Name, action.Method?.Name,
					action.Target);
			}

			public override void Apply ()
			{
				if (action == null)
					throw new InvalidOperationException ("Async dyspatcher is being executed more than once or is invalid.");

				// The finally block clears the action and frees the handle even if the action
				// throws, so a second Apply fails the null check instead of running the action
				// again.
				try {
					action ();
				} finally {
					action = null;
					base.Apply ();
				}
			}
		}

		[Register ("__RhinoMac_NSAsyncSynchronizationContextDispatcher")]
		internal sealed class NSAsyncSynchronizationContextDispatcher : NSAsyncDispatcher
		{
			SendOrPostCallback action;
			object state;

			public NSAsyncSynchronizationContextDispatcher (SendOrPostCallback action, object state)
			{
				this.state = state;

				if (action == null)
					throw new ArgumentNullException ("action");

				this.action = action;
			}

			protected override string GetMethodInfo ()
			{
				if (action == null)
					return "Action is null";

				return string.Format ("Method: {0}.{1}, Target: {2}",
					action.Method?.ReflectedType?.Name, action.Method?.Name,
					action.Target);
			}

			public override void Apply ()
			{
				if (action == null)
					throw new InvalidOperationException ("SyncronizationContext async dispatcher is being executed more than once or is invalid.");

				try {
					action (state);
				} finally {
					// Clearing the state as well as the callback drops this object's references to
					// the caller's data once the callback has run.
					action = null;
					state = null;
					base.Apply ();
				}
			}
		}

		[Register ("__RhinoMac_NSSynchronizationContextDispatcher")]
		internal sealed class NSSynchronizationContextDispatcher : NSDispatcher
		{
			readonly SendOrPostCallback d;
			readonly object state;

			public NSSynchronizationContextDispatcher (SendOrPostCallback d, object state)
			{
				if (d == null)
					throw new ArgumentNullException ("d");

				this.d = d;
				this.state = state;
			}

			/// <summary>
			/// This dispatcher takes no GCHandle, because Send holds it in a using block and blocks
			/// until this returns.
			/// </summary>
			public override void Apply ()
			{
				d (state);
			}
		}

		class CustomSyncContext : SynchronizationContext {
			public override SynchronizationContext CreateCopy ()
			{
				// The context holds no fields, so a fresh instance behaves the same as a copy.
				return new CustomSyncContext ();
			}

			public override void Post (SendOrPostCallback d, object state)
			{
				var dispatcher = new NSAsyncSynchronizationContextDispatcher (d, state);
				void_objc_msgSend_IntPtr_IntPtr_bool (dispatcher.Handle, PerformSelectorOnMainThreadWithObjectWaitUntilDoneHandle, NSDispatcher.ApplyHandle, dispatcher.Handle, false);
			}

			public override void Send (SendOrPostCallback d, object state)
			{
				// With waitUntilDone true, the call blocks until Apply has run d, and only then
				// does the using block dispose the dispatcher.
				using (var dispatcher = new NSSynchronizationContextDispatcher (d, state))
					void_objc_msgSend_IntPtr_IntPtr_bool (dispatcher.Handle, PerformSelectorOnMainThreadWithObjectWaitUntilDoneHandle, NSDispatcher.ApplyHandle, dispatcher.Handle, true);
			}
		}
	}
}
