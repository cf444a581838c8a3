/*
 * Defines a function whose initialization and per-sample steps are both empty, so it reads no
 * arguments and adds no output values.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
  class GetSignalMetadataFunction : ExpressionFunction
  {
    public GetSignalMetadataFunction(FunctionInfo info)
      : base(info)
    { }

    protected override void OnInitialize(long xBegin, qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
    {}

    protected override void OnSample()
    {}
  }
}
