/*
 * Reads active categories or one by id, and adds or updates a Category.
 */
namespace Lorrenix.Domain.Catalog;

public interface ICategoryRepository
{
    /// <summary>
    /// Only active categories come back; nothing here lists inactive ones.
    /// </summary>
    Task<List<Category>> GetAllActiveAsync(CancellationToken cancellationToken = default);

    Task<Category> FindByIdAsync(CategoryId id, CancellationToken cancellationToken = default);

    Task AddAsync(Category category, CancellationToken cancellationToken = default);

    Task UpdateAsync(Category category, CancellationToken cancellationToken = default);
}
