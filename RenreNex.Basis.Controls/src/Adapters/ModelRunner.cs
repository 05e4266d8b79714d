/*
 * A record-backed element that hosts its own SimulationHost when base initialization leaves no
 * element set, so each record gets a separate model.
 */
namespace Adapters
{
	using App.Contexts;
	using Nodes;
	
	/// <summary>An element that hosts a simulation model.</summary>
	public class ModelRunner : Element
	{
		public ModelRunner(ModelFactory factory, IStorageRecord record)
			: base(factory, record)
		{
		}
		
		protected override void Initialize()
		{
			base.Initialize();
			
			if (CurrentElement == null)
			{
				SetElement(new SimulationHost(this));
			}
		}
	}
}
