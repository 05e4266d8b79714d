namespace Model
{
    /// <summary>
    /// Describes a kind of diagram node: the id its module is known by, the name shown for it and
    /// the kinds of element it is made of. A descriptor gives them either through ModuleId,
    /// DisplayName and Components or through one of the other sets of names that descriptors use
    /// (GetTypeName, GetDisplayName and GetFeatures; GetName, GetCategory and GetRegisteredKinds;
    /// GetQualifiedName and GetLayerKinds; GetModuleId and GetDependencies).
    /// </summary>
    public abstract class NodeDescriptor
    {
        public virtual string ModuleId()
        {
            return GetTypeName() ?? GetName() ?? GetQualifiedName() ?? GetModuleId();
        }

        public virtual string DisplayName()
        {
            return GetDisplayName() ?? GetCategory() ?? ModuleId();
        }

        public virtual IDescribable[] Components()
        {
            return GetFeatures() ?? GetRegisteredKinds() ?? GetLayerKinds() ?? GetDependencies() ?? new IDescribable[0];
        }

        public virtual string GetTypeName()
        {
            return null;
        }

        public virtual string GetDisplayName()
        {
            return null;
        }

        public virtual IDescribable[] GetFeatures()
        {
            return null;
        }

        public virtual string GetName()
        {
            return null;
        }

        public virtual string GetCategory()
        {
            return null;
        }

        public virtual IDescribable[] GetRegisteredKinds()
        {
            return null;
        }

        public virtual string GetQualifiedName()
        {
            return null;
        }

        public virtual IDescribable[] GetLayerKinds()
        {
            return null;
        }

        public virtual string GetModuleId()
        {
            return null;
        }

        public virtual IDescribable[] GetDependencies()
        {
            return null;
        }
    }
}
