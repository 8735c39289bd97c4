public enum SaveGameOperation
{
    Read,
    Write
}
