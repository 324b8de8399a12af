/*
 * Holds one registry of services keyed by Type, created on first access to Instance. LoadServices
 * boots each given service through a ServiceDecorator, awaking and then starting it before adding
 * it, so a service is not findable during its own Awake and Start. Lookups return the original
 * object, status queries read AbstractService.Status, and Destroy tears all services down and
 * resets the boot flags.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services
{
	/// <summary>
	/// This class hides all services one needs and also provides a unified way of handling them.
	/// </summary>
	public class ServiceLocator
	{
		private static ServiceLocator _instance;
		private readonly Dictionary<Type, ServiceDecorator> serviceDict;
		/// <summary>
		/// True until the first LoadServices finishes booting; it decides when isBooted becomes
		/// true and is reset by Destroy.
		/// </summary>
		private bool firstRun = true;

		#region Constructor, Singleton Thing and Service Boot Lifecycle

		private ServiceLocator()
		{
			firstRun = true;
			serviceDict = new Dictionary<Type, ServiceDecorator>();
		}

		public static ServiceLocator Instance
		{
			get
			{
				if (_instance == null)
					_instance = new ServiceLocator();
				return _instance;
			}
		}

		public bool isBooted { get; private set; }
		#endregion

		#region LoadServices

		private static LogWriter logger = GGLogger.GetLogWriter(typeof(ServiceLocator));

		/// <summary>
		/// Services boot in the dictionary's enumeration order, which Dictionary does not
		/// guarantee, so a dependency is only certain to be found if it was loaded in an earlier
		/// call. The result depends only on the callback; skipped services do not make it false.
		/// </summary>
		public bool LoadServices(Dictionary<Type, IService> i_services, ConfigurationFunction i_loadPostCallback = null)
		{
			bool success = false;

			Queue<KeyValuePair<Type, IService>> serviceQueue = new Queue<KeyValuePair<Type, IService>>();

			foreach (KeyValuePair<Type, IService> kvp in i_services)
			{
				serviceQueue.Enqueue(kvp);
			}

			while (serviceQueue.Count > 0)
			{
				KeyValuePair<Type, IService> currentService = serviceQueue.Dequeue();

				BootService(currentService.Key, currentService.Value);
			}

			if (firstRun)
			{
				firstRun = false;
				isBooted = true;
			}

			if (i_loadPostCallback != null)
				success = i_loadPostCallback();
			else
				success = true;

			logger.Info("Loading services " + (success ? "completed successfully!" : "failed!"));

			return success;
		}

		/// <summary>
		/// A null service, a null key or a key already registered is logged and skipped;
		/// registration happens only after Awake and Start return, so a service that throws there
		/// is not registered.
		/// </summary>
		private bool BootService(Type i_serviceKey, IService i_service)
		{
			bool success = false;

			if (i_service != null)
			{
				if (i_serviceKey != null && !serviceDict.ContainsKey(i_serviceKey))
				{
					var service = new ServiceDecorator(i_service);

					awakeService(i_serviceKey, service);

					startService(i_serviceKey, service);

					serviceDict.Add(i_serviceKey, service);

					success = true;
				}
				else
				{
					logger.Log(LogLevel.Custom, i_serviceKey == null ? "Service key is null! Skipping in this load operation." : "Service already loaded with service key \"" + i_serviceKey.FullName + "\". Skipping in this load operation.", "#ff0000");
					success = false;
				}
			}
			else
			{
				logger.Log(LogLevel.Custom, "Service object is null with service key \"" + (i_serviceKey != null ? i_serviceKey.FullName : "null") + "\". Skipping in this load operation.", "#ff0000");
				success = false;
			}

			return success;
		}

		private static void awakeService(Type i_serviceKey, IService i_service)
		{
			i_service.Awake();

			logger.Info("Service \"" + i_serviceKey.FullName + "\" is awake!");
		}

		private static void startService(Type i_serviceKey, IService i_service)
		{
			i_service.Start();

			logger.Info("Service \"" + i_serviceKey.FullName + "\" is started!");
		}
		#endregion

		#region Service Access Methods

		/// <summary>
		/// Keys are the registration Type, so a service added under an interface must be fetched by
		/// that interface; a cast to a mismatched T throws InvalidCastException.
		/// </summary>
		public T GetService<T>()
		{
			return (T) GetService(typeof(T));
		}

		/// <summary>
		/// Logs a critical message and throws for a null or unregistered type rather than returning
		/// null; HasService checks without throwing.
		/// </summary>
		public IService GetService(Type i_serviceType)
		{
			IService retVal = null;

			if (i_serviceType != null && serviceDict.ContainsKey(i_serviceType))
			{
				retVal = serviceDict[i_serviceType].getOriginalService();
			}
			else
			{
				logger.Critical(GGExceptionHelper.CreateErrorMessage(GGCoreErrors.SERVICE_NOT_INITIALIZED_OR_NOT_FOUND, i_serviceType, i_serviceType != null ? i_serviceType.FullName : "UNKNOWN"));
				throw GGExceptionHelper.CreateException(GGCoreErrors.SERVICE_NOT_INITIALIZED_OR_NOT_FOUND, i_serviceType, i_serviceType != null ? i_serviceType.FullName : "UNKNOWN");
			}

			return retVal;
		}

		public bool HasService<T>()
		{
			return HasService(typeof(T));
		}

		public bool HasService(Type i_serviceType)
		{
			return i_serviceType != null && serviceDict.ContainsKey(i_serviceType);
		}

		/// <summary>
		/// Registered services that are not AbstractService count as started; AbstractService ones
		/// count only once Status is STARTED.
		/// </summary>
		public bool IsServiceStarted(Type i_serviceType)
		{
			bool isServiceStarted = false;

			//If service type is not null and service is registered with the given type
			if (i_serviceType != null && serviceDict.ContainsKey(i_serviceType) && serviceDict[i_serviceType] != null && serviceDict[i_serviceType].getOriginalService() != null)
			{
				AbstractService service = serviceDict[i_serviceType].getOriginalService() as AbstractService;

				//If implemented with V2
				if (service != null && service.Status == EnumServiceStatus.STARTED)
				{
					isServiceStarted = true;
				}
				else if (service == null) //If implemented with V1 and not null
				{
					isServiceStarted = true;
				}
			}

			return isServiceStarted;
		}

		/// <summary>
		/// Unregistered types and services that are not AbstractService report NOT_STARTED; the
		/// latter also log a critical message.
		/// </summary>
		public EnumServiceStatus GetServiceStatus(Type i_serviceType)
		{
			EnumServiceStatus status = EnumServiceStatus.NOT_STARTED;

			if (i_serviceType != null && serviceDict.ContainsKey(i_serviceType) && serviceDict[i_serviceType] != null && serviceDict[i_serviceType].getOriginalService() != null)
			{
				AbstractService service = serviceDict[i_serviceType].getOriginalService() as AbstractService;

				if(service != null)
					status = service.Status;
				else
				{
					logger.Critical("Trying to check status of a service which is implemented with Service API V1 from a V2 API method. \"ServiceLocator.Instance.GetServiceStatus(Type)\" method only works with services implemnented V2. Please update your service implementation.");
				}
			}

			return status;
		}
		#endregion

		/// <summary>
		/// Destroys in dictionary enumeration order; an exception from one service stops the loop
		/// before the registry is cleared.
		/// </summary>
		public void Destroy()
		{
			foreach (var kp in serviceDict)
			{
				kp.Value.Destroy();
			}

			// a later LoadServices boots the services anew
			serviceDict.Clear();
			firstRun = true;
			isBooted = false;
		}
	}
}
