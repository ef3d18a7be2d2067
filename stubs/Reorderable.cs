// Stand-in for the Reorderable inspector attribute: it only marks a list for the editor.
namespace SubjectNerd.Utilities;

public class ReorderableAttribute : System.Attribute { }
