/*
 * One table of a copy job, its selection flag and outcome.
 */
namespace zalrovia.SqlCopy.Objects
{
    public class TableObject
    {
        public string Name { get; set; }
        public bool Selected { get; set; }
        public CopyStatusEnum CopyStatus { get; set; }
        public string Message { get; set; }
    }
}
