// Stands in for EntityFramework.IndexingExtensions (HasIndex with IndexOptions), which no registry
// serves: the index is put in the model through EF6's own IndexAnnotation.
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace System.Data.Entity
{
    public enum IndexOptions
    {
        Nonclustered = 0,
        Unique = 2
    }

    public static class IndexingExtensions
    {
        public static EntityTypeConfiguration<T> HasIndex<T>(this EntityTypeConfiguration<T> entity, string indexName,
            params Func<EntityTypeConfiguration<T>, PrimitivePropertyConfiguration>[] properties) where T : class
        {
            return entity.HasIndex(indexName, IndexOptions.Nonclustered, properties);
        }

        /// <summary>
        /// Puts the properties, in the order given, into one index of that name.
        /// </summary>
        public static EntityTypeConfiguration<T> HasIndex<T>(this EntityTypeConfiguration<T> entity, string indexName, IndexOptions options,
            params Func<EntityTypeConfiguration<T>, PrimitivePropertyConfiguration>[] properties) where T : class
        {
            for (int i = 0; i < properties.Length; i++)
            {
                IndexAttribute index = new IndexAttribute(indexName, i + 1) { IsUnique = options == IndexOptions.Unique };
                properties[i](entity).HasColumnAnnotation(IndexAnnotation.AnnotationName, new IndexAnnotation(index));
            }
            return entity;
        }
    }
}
