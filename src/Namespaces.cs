// Namespaces some files import; nothing in them is needed.
namespace Common
{
}
namespace DefaultNamespace
{
}
