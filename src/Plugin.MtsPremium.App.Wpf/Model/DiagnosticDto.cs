/*
 * Holds one diagnostic check's id, name, description and whether it ended in error.
 */
namespace Plugin.MtsPremium.App.Wpf.Model
{
    public class DiagnosticDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsError { get; set; }
    }
}
