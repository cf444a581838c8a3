/*
 * Front for expression compilation: it holds the channel data store and optional filter functions,
 * and forwards the channel, placeholder, time-channel and text-channel lookups to the store.
 * Compile delegates to InternalCompile, which reports failures through the out exception.
 */
using qualelia.Expressions.Data;

namespace qualelia.Expressions
{
	public partial class ExpressionManager
	{
		protected IChannelDataStore dataStore;
		protected IFilterFunctions filterFunctions;

		public ExpressionManager(IChannelDataStore dataStore)
		{
			this.dataStore = dataStore;
			// Starts without filter functions; they are supplied afterwards through the
			// FilterFunctions property.
			this.filterFunctions = null;
		}

		public IChannelDataStore DataStore => this.dataStore;

		public IFilterFunctions FilterFunctions
		{
			get => this.filterFunctions;
			set => this.filterFunctions = value;
		}

		public IChannelData SearchChannel(string id)
		{
			return this.dataStore.SearchChannel(id);
		}

		public IChannelData SearchPlaceholder(string name)
		{
			return this.dataStore.SearchPlaceholder(name);
		}

		public IChannelData GetTimeChannel()
		{
			return this.dataStore.GetTimeChannel();
		}

		public IChannelData SearchTextChannel(string id)
		{
			return this.dataStore.SearchTextChannel(id);
		}

		public string GetChannelMetadata(string id, ChannelMetaDataType infoType)
		{
			// Metadata comes only from stores that also implement IChannelDataStore2; for any
			// other store, or when the store returns null, the result is an empty string.
			return (this.dataStore as IChannelDataStore2)?.GetChannelMetadata(id, infoType) ?? string.Empty;
		}

		public IExpressionItem Compile(string expression, out ExpressionException expressionException)
		{
			return this.InternalCompile(expression, out expressionException);
		}
	}
}
