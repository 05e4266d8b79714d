namespace Model
{
    /// <summary>
    /// A part of the model: a caption that names it and the model node that holds its content.
    /// </summary>
    public abstract class Domain
    {
        private readonly DomainCaption caption;
        private readonly App.Views.ViewModelBase content;

        protected Domain(App.Views.ViewModelBase content)
        {
            this.content = content;
            caption = new DomainCaption(content.GetName(), content.GetName());
        }

        public DomainCaption GetCaption()
        {
            return caption;
        }

        public App.Views.ViewModelBase GetContent()
        {
            return content;
        }
    }
}
