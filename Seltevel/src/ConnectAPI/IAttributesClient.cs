using System.Collections.Generic;
using System.Threading.Tasks;

namespace Seltevel.ConnectAPI
{
    /// <summary>
    /// Reads and writes the attributes (named values) of the current project and its todos in Connect.
    /// </summary>
    public interface IAttributesClient
    {
        Task<ConnectAttribute> CreateAttributeAsync(AttributeType type, string name);

        Task<IEnumerable<ConnectAttribute>> GetProjectAttributesAsync(bool withValues = false);

        Task<ConnectAttribute> GetProjectAttributeAsync(string attributeName);

        string GetValidFileTags(string newValue, string todoid = null);

        Task<ConnectAttribute> SetProjectAttributeValueAsync(string attributeId, string value);

        Task<IEnumerable<ConnectAttribute>> GetToDoAttributesAsync();

        Task<ConnectAttribute> GetToDoAttributeAsync(string todoId, string attributeName);

        Task<ConnectAttribute> SetToDoAttributeValueAsync(string todoId, string attributeId, string value);

        void ClearToDoAttributeSync();

        void ClearProjectAttributeSync();

        Task<string> GetCsib64FromProject();
    }
}
