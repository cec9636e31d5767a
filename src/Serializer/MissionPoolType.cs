namespace Serializer
{
    public enum MissionPoolType
    {
    }
}
