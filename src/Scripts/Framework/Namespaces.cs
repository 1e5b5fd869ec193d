// Namespaces that the scripts import and that hold nothing they use.
namespace Model { }
namespace GameDaiTool { }
