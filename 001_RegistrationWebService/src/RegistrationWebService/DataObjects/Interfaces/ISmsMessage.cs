namespace DataObjects.Interfaces
{
}
