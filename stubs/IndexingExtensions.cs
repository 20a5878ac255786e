// Stand-in for the HasIndex(name, property) extension of the EntityFramework.IndexingExtensions
// package, which NuGet does not serve here. It sets EF 6.4's own index annotation on the property.
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace System.Data.Entity
{
    public static class IndexingExtensions
    {
        public static ModelConfiguration.EntityTypeConfiguration<TEntity> HasIndex<TEntity>(this ModelConfiguration.EntityTypeConfiguration<TEntity> entity, string indexName, Func<ModelConfiguration.EntityTypeConfiguration<TEntity>, PrimitivePropertyConfiguration> property) where TEntity : class
        {
            property(entity).HasColumnAnnotation(IndexAnnotation.AnnotationName, new IndexAnnotation(new IndexAttribute(indexName)));
            return entity;
        }
    }
}
