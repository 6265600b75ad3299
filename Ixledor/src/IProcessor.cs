/// <summary>
/// Declares a step that transforms a curve point using a scalar and a cache.
/// </summary>
internal interface IProcessor
{
    CurvePoint Process(CurvePoint point, BigNumber scalar, NodeCache cache);
}
