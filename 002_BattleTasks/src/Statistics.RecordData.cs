public partial class Statistics
{
    private partial class RecordData
    {
        public RecordData(string blockName)
        {
            // The this. prefix is needed because the parameter has the field's name and hides it.
            this.blockName = blockName;
        }
    }
}
