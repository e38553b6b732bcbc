/*
 * Finds products by category, by a free-text query or by id, and adds or updates a Product.
 */
namespace Lorrenix.Domain.Catalog;

public interface IProductRepository
{
    /// <summary>
    /// Listing is scoped to one category; no method returns every product.
    /// </summary>
    Task<List<Product>> GetByCategoryAsync(CategoryId categoryId, CancellationToken cancellationToken = default);

    Task<List<Product>> SearchAsync(string query, CancellationToken cancellationToken = default);

    Task<Product> FindByIdAsync(ProductId id, CancellationToken cancellationToken = default);

    Task AddAsync(Product product, CancellationToken cancellationToken = default);

    Task UpdateAsync(Product product, CancellationToken cancellationToken = default);
}
