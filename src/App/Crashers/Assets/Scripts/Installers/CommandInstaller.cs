/*
 * Binds commands by reflection instead of by hand. First it installs the essential systems and
 * binds a single ICommandFactory and ICommandDispatcher. RegisterCommands then scans
 * ICommandFinder implementations and binds each concrete one that implements ICommand<> as
 * transient under that interface. The type then registers itself with the shared dispatcher
 * through its public static RegisterWithDispatcher method. The dispatcher binding must come before
 * RegisterCommands, which resolves it.
 */
using System;
using System.Reflection;
using Happy.Feedback_;
using Happy.Utils;

namespace Crashers.Installers.Systems
{
	using Zenject;

	public class CommandInstaller : Installer
	{
		private const string LOG_TAG = "CommandInstaller";

	    public override void InstallBindings()
	    {
	        Container.Install<EssentialSystemsInstaller>();

	        Container.Bind<ICommandFactory>().ToSingle<CommandFactory>();
			Container.Bind<ICommandDispatcher>().ToSingle<CommandDispatcher>();

			RegisterCommands();	    }

		private void RegisterCommands() {
			// This single dispatcher instance is the one passed to every command's
			// RegisterWithDispatcher.
			var dispatcher = Container.Resolve<ICommandDispatcher>();

			var iCommandType = typeof(ICommand<>);
			foreach (Type type in ReflectionUtils.GetImplementationsOf<ICommandFinder>()) {
				if (type.IsAbstract) continue;

				Type[] interfaces = type.GetInterfaces();
				foreach (Type iface in interfaces) {
					// A closed ICommand<T> never equals the open generic type, so the match
					// compares Name ("ICommand`1" for both) and Namespace instead.
					if (iface.Name == iCommandType.Name && iface.Namespace == iCommandType.Namespace) {	
						// got our ICommand interface - bind it!
						Feedback.Log(LOG_TAG, string.Format("registering {0}", type.FullName));
						Container.Bind(iface).ToTransient(type);
						CheckThatCommandHasForceAoTMethod(type);
						RegisterWithDispatcher(type, dispatcher);

						// Only the first matching interface is used, so a type implementing
						// several closed ICommand<> interfaces is bound and registered once.
						break;
					}
				}
			}
		}

		private bool CheckThatCommandHasForceAoTMethod(Type commandType) {
			return true;
		}

		private void RegisterWithDispatcher(Type commandType, ICommandDispatcher dispatcher) {
			// Only a public static method is found; an instance or non-public
			// RegisterWithDispatcher counts as missing.
			MethodInfo registerMethod = commandType.GetMethod ("RegisterWithDispatcher", BindingFlags.Static | BindingFlags.Public);

			// A missing method logs an error and skips the type, but its transient binding made
			// earlier stays.
			if (registerMethod == null) {
				Feedback.Error (LOG_TAG, "Cannot register Command {0} because it does not have a RegisterWithDispatcher method!", commandType.FullName);
				return;
			}

			registerMethod.Invoke (null, new object[]{dispatcher});
		}
	}
}
