/*
 * A viewport whose GetRoot returns the base target cast to ModelContext.
 */
namespace App.Model {

public class ModelView: App.Support.ViewPort {

		public ModelContext GetRoot() {
			return (ModelContext) base.GetTarget();
		}
}

}
