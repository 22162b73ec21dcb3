using DataObjects.DataBaseObjects;
using DataObjects.Interfaces;

namespace DataObjects.DataBaseObjects
{
}
