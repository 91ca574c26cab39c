/*
 * Hooks an Autofac container into object creation during Json.NET deserialization.
 * AutofacContractResolver wraps the default creator of each object contract, so the container is
 * asked for an instance first and the original creator is the fallback. AutofacAttributeResolver
 * also takes a container, but it passes every key and type lookup straight to its base class.
 */
using System;
using Autofac;
using Newtonsoft.Json.Serialization;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class AutofacAttributeResolver : Veldario.AttributeSource.Json.DefaultAttributeResolver, Veldario.AttributeSource.Json.IAttributeResolver
    {
	    private readonly IComponentContext context;

	    public AutofacAttributeResolver(IComponentContext context)
	    {
		    this.context = context;
	    }
	    
        /// <summary>
        /// Each override only delegates to DefaultAttributeResolver, so key and type mapping is
        /// unchanged.
        /// </summary>
        public override string GetAttributeKey(Type type)
        {
            return base.GetAttributeKey(type);
        }

        public override Type GetAttributeType(string key)
        {
            return base.GetAttributeType(key);
        }

        public override string GetCollectionKey(Type type)
        {
            return base.GetCollectionKey(type);
        }

        public override Type GetCollectionType(string key)
        {
            return base.GetCollectionType(key);
        }
    }
	public class AutofacContractResolver: DefaultContractResolver
	{
		private readonly IComponentContext context;

		public AutofacContractResolver(IComponentContext context)
		{
			this.context = context;
		}

		protected override JsonContract CreateContract(Type type)
		{
			var result = base.CreateContract(type);

			var defaultCreator = result.DefaultCreator;
			// The captured default creator of an object contract is wrapped once, when the contract
			// is made; an object with no default constructor that the container cannot create keeps
			// Json.NET's constructor selection.
			if (result is JsonObjectContract && (defaultCreator != null || (this.context != null && this.context.IsRegistered(type))))
				result.DefaultCreator = () => this.TryResolve(type, defaultCreator);
			return result;
		}

		/// <summary>
		/// Resolves IComponentContext from the stored context before trying the type. It falls back
		/// to the captured default creator when there is no container or the type cannot be
		/// resolved.
		/// </summary>
		private object TryResolve(Type type, Func<object> defaultCreator)
		{
			if (this.context != null)
			{
				object instance;
				var resolutionContext = this.context.Resolve<IComponentContext>();
				if (ResolutionExtensions.TryResolve(resolutionContext, type, out instance))
					return instance;
			}
			return defaultCreator();
		}
	}
}
