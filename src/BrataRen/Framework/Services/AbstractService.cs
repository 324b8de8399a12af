/*
 * Base for services with a tracked lifecycle. ServiceDecorator calls the internal pre and post
 * hooks around a service's Awake, Start and Destroy, moving Status through AWAKING, AWAKE,
 * STARTING, STARTED, DESTROYING and DESTROYED. preAwake also creates the logger, injects fields
 * marked with ServiceDependencyAttribute from ServiceLocator and initializes the optional sub
 * context, so all of that is ready before the subclass's own Awake runs.
 */
using System;
using System.Reflection;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Logger;
using UnityEngine;

namespace BrataRen.Framework.Services
{
	public abstract class AbstractService
	{
		#region Fields and Properties

		//Status
		private EnumServiceStatus status;

		public EnumServiceStatus Status
		{
			get { return status; }
			protected set { status = value; }
		}

		//Logger
		protected LogWriter logger;

		//Sub context def
		protected ISubContextDef contextDef;
		#endregion

		#region Constructor

		protected AbstractService(ISubContextDef i_contextDef = null)
		{
			contextDef = i_contextDef;
		}
		#endregion

		#region Service Lifecycle Methods

		/// <summary>
		/// The logger must exist before resolveDependencies, which logs each injection; an
		/// exception here leaves Status at AWAKING and the service's own Awake is never called.
		/// </summary>
		internal void preAwake()
		{
			status = EnumServiceStatus.AWAKING;
			Debug.Log("----------------------------> preAwake " + this.GetType().FullName);

			//Init logger
			logger = GGLogger.GetLogWriter(this.GetType());

			//Inject dependencies
			resolveDependencies();

			//Init and validate sub context def
			initSubContextDef();

		}

		internal void postAwake()
		{
			Debug.Log("----------------------------> postAwake " + this.GetType().FullName);
			status = EnumServiceStatus.AWAKE;
		}

		internal void preStart()
		{
			status = EnumServiceStatus.STARTING;
			Debug.Log("----------------------------> preStart " + this.GetType().FullName);
		}

		internal void postStart()
		{
			Debug.Log("----------------------------> postStart " + this.GetType().FullName);
			status = EnumServiceStatus.STARTED;
		}

		internal void preDestroy()
		{
			status = EnumServiceStatus.DESTROYING;
			Debug.Log("----------------------------> preDestroy " + this.GetType().FullName);
		}

		internal void postDestroy()
		{
			Debug.Log("----------------------------> postDestroy " + this.GetType().FullName);
			status = EnumServiceStatus.DESTROYED;
		}

		/// <summary>
		/// Scans instance fields from GetType(); private fields declared on base classes are not
		/// returned by this reflection call and so are never injected. A dependency must already be
		/// registered in ServiceLocator, so it has to be booted earlier.
		/// </summary>
		private void resolveDependencies()
		{
			var instanceFields = this.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

			foreach (var fieldInfo in instanceFields)
			{
				var depAttributes = (ServiceDependencyAttribute[]) fieldInfo.GetCustomAttributes(typeof(ServiceDependencyAttribute), false);

				ServiceDependencyAttribute currentDependency = null;
				try
				{
					foreach (var depAttribute in depAttributes)
					{
						currentDependency = depAttribute;

						// GetService throws instead of returning null for unknown types; the catch
						// below turns that into the dependency error naming the dependency type,
						// while other GGException codes are rethrown unchanged.
						var dependencyService = ServiceLocator.Instance.GetService(currentDependency.Dependency);
						if (dependencyService != null)
						{
							fieldInfo.SetValue(this, ServiceLocator.Instance.GetService(currentDependency.Dependency));
							logger.Info("Injecting service \"" + dependencyService.GetType().FullName + "\" as dependency to \"" + this.GetType().FullName + "\"");
						}
						else
						{
							throw GGExceptionHelper.CreateException(GGCoreErrors.SERVICE_DEPENDENCY_NOT_INITIALIZED_OR_NOT_FOUND, this.GetType(), currentDependency.Dependency.FullName);
						}
					}
				}
				catch (GGException e)
				{
					if (e.ErrorCode == GGCoreErrors.SERVICE_NOT_INITIALIZED_OR_NOT_FOUND)
						throw GGExceptionHelper.CreateException(GGCoreErrors.SERVICE_DEPENDENCY_NOT_INITIALIZED_OR_NOT_FOUND, this.GetType(), currentDependency != null ? new string[] { currentDependency.Dependency.FullName } : null);
					else
						throw;
				}
			}
		}

		/// <summary>
		/// Init runs before Validate; a failed validation throws with the reason the sub context
		/// gave.
		/// </summary>
		private void initSubContextDef()
		{
			if (contextDef != null)
			{
				contextDef.Init();
				string invalidReason;
				if (!contextDef.Validate(out invalidReason))
				{
					throw GGExceptionHelper.CreateException(GGCoreErrors.SDK_SUB_CONTEXT_CANNOT_BE_VALIDATED, this.GetType(), invalidReason);
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// At most one per field, so the inner loop in resolveDependencies runs zero or one time per
	/// field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ServiceDependencyAttribute : Attribute
	{
		public Type Dependency { get; set; }

		public ServiceDependencyAttribute(Type i_dependency)
		{
			Dependency = i_dependency;
		}
	}
}
