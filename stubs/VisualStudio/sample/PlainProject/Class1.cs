namespace PlainProject
{
    public class Class1
    {
    }
}
