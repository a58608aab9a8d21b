using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.EventEmitters;

namespace Kubeops.DralaVio.Lib;

/// <summary>
/// Writes strings that hold line breaks as literal blocks ("|"), so certificates and scripts stay
/// readable in the saved state file.
/// </summary>
public class MultilineLiteralEmitter : ChainedEventEmitter
{
    public MultilineLiteralEmitter(IEventEmitter nextEmitter) : base(nextEmitter)
    {
    }

    public override void Emit(ScalarEventInfo eventInfo, IEmitter emitter)
    {
        if (eventInfo.Source.Value is string text && text.Contains('\n'))
        {
            eventInfo.Style = ScalarStyle.Literal;
        }
        base.Emit(eventInfo, emitter);
    }
}
