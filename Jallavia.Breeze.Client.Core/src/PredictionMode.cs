/*
 * Names the two prediction modes; Normal, value 0, is the default.
 */
namespace Jallavia.Breeze.Client.Core
{
    public enum PredictionMode
    {
        Normal,
        ObjectToPixelsPipeline
    }
}
