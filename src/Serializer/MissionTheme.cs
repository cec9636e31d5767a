namespace Serializer
{
    public enum MissionTheme
    {
    }
}
