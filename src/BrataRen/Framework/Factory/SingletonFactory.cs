/*
 * Fills a string-keyed factory from its initializer: Init runs the base setup, then adds each item
 * the initializer returns under that item's own GetSingletonKey value.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Factory
{
	public class SingletonFactory : AbstractFactory<string, ISingletonInstance> {
		public SingletonFactory (IFactoryInitalizer<ISingletonInstance> i_initializer) {
			initializer = i_initializer;
			instanceFactory = true;
        }

	    public override bool Init(bool i_storeAsSingleton = false)
	    {
			bool init = base.Init(i_storeAsSingleton);
			if (init) {
				List<ISingletonInstance> dataList = initializer.GetAllData();
				foreach(ISingletonInstance data in dataList){
					this.Add (data.GetSingletonKey(), data);
				}
			}
			return init;
		}
	}
}
