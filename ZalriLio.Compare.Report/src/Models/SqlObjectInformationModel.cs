/*
 * Pairs an object's owner with its name. Both are set once by the constructor and are read-only
 * outside the class.
 */
namespace ZalriLio.Compare.Report.Models
{
    class SqlObjectInformationModel
    {
        public SqlObjectInformationModel(string owner, string objectName)
        {
            Owner = owner;
            ObjectName = objectName;
        }
   
        public string Owner { get; private set; }

        public string ObjectName { get; private set; }
    }
}
