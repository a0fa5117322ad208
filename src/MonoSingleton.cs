/// <summary>
/// The same singleton base under the name that the files outside Match3Engine use.
/// </summary>
public abstract class MonoSingleton<T> : Match3Engine.MonoSingleton<T> where T : Match3Engine.MonoSingleton<T>
{
}
