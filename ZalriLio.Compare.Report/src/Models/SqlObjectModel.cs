/*
 * Abstract base that gives each derived object model a type label fixed at construction.
 */
namespace ZalriLio.Compare.Report.Models
{
    public abstract class SqlObjectModel
    {
        protected SqlObjectModel(string objectType)
        {
            ObjectType = objectType;
        }
        
        public string ObjectType { get; private set; }
    }
}
