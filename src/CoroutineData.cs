/// <summary>
/// Holds one value of type T and prints it; CoroutineBool starts at false.
/// </summary>
public abstract class CoroutineData<T>
{
    public T data;

    protected CoroutineData()
    {
    }

    public sealed override string ToString()
    {
        return data.ToString();
    }
}

public class CoroutineBool : CoroutineData<bool>
{
    public CoroutineBool()
    {
        data = false;
    }
}
