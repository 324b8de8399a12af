/*
 * Wraps an IService so ServiceLocator can run AbstractService lifecycle hooks around its Awake,
 * Start and Destroy. Services that are not AbstractService are called straight through, and
 * getOriginalService returns the wrapped object for lookups.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services
{
	internal class ServiceDecorator : IService
	{
		private readonly IService serviceToDecorate;
		private readonly AbstractService serviceAsAbstractService;

		private ServiceDecorator()
		{
		}

		public ServiceDecorator(IService i_serviceToDecorate)
		{
			serviceToDecorate = i_serviceToDecorate;
			serviceAsAbstractService = serviceToDecorate as AbstractService;
		}

		public IService getOriginalService()
		{
			return serviceToDecorate;
		}

		/// <summary>
		/// Order matters: preAwake injects dependencies before the service's own Awake, and if any
		/// step throws, the later steps are skipped.
		/// </summary>
		public void Awake()
		{
			if (serviceAsAbstractService != null)
			{
				serviceAsAbstractService.preAwake();
			}

			serviceToDecorate.Awake();

			if (serviceAsAbstractService != null)
			{
				serviceAsAbstractService.postAwake();
			}
		}

		public void Start()
		{
			if (serviceAsAbstractService != null)
			{
				serviceAsAbstractService.preStart();
			}

			serviceToDecorate.Start();


			if (serviceAsAbstractService != null)
			{
				serviceAsAbstractService.postStart();
			}
		}

		public void Destroy()
		{
			if (serviceAsAbstractService != null)
			{
				serviceAsAbstractService.preDestroy();
			}

			serviceToDecorate.Destroy();


			if (serviceAsAbstractService != null)
			{
				serviceAsAbstractService.postDestroy();
			}
		}
	}
}
