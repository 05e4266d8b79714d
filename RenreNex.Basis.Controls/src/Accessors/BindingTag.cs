using Documents;

namespace Accessors
{
  /// <summary>
  /// The tag of a control that draws an element: it gives the element's binding.
  /// </summary>
  public class BindingTag
  {
    internal Binding binding;

    public BindingTag(Binding binding)
    {
      this.binding = binding;
    }

    public Binding GetBinding()
    {
      return this.binding;
    }
  }
}
