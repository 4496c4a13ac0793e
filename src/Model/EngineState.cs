/*
 * Engine states from creation through playing, pause, loss and done.
 */
namespace Block.Model
{
    public enum EngineState
    {
        Created,
        Playing,
        Pause,
        Loose,
        Done,
    }
}
