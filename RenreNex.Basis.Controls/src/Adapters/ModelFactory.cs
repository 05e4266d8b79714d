/*
 * Wraps each storage record in a ModelRunner; after base initialization, gives the collection
 * itself a SimulationHost if none was set.
 */
namespace Adapters
{
	using App.Contexts;
	using Core;
	using Nodes;
	
	/// <summary>A collection that wraps its records as model runners.</summary>
	public class ModelFactory : BindableCollection
	{
		public ModelFactory(IValueHolder holder)
			: base(holder)
		{
		}
		
		protected override Element WrapItem(IStorageRecord record)
		{
			return new ModelRunner(this, record);
		}
		
		protected override void Initialize()
		{
			base.Initialize();
			
			// Runs after base.Initialize, so an element the base already set is kept.
			if (CurrentElement == null)
			{
				SetElement(new SimulationHost(this));
			}
		}
	}
}
