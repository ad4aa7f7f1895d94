/*
 * Generic data access over one sqlite-net connection: reads are built from LINQ expressions that
 * sqlite-net turns into SQL, and writes insert or replace rows by primary key. Bulk writes go
 * through SQLiteNetExtensions so related child objects are saved with their parent, inside a
 * transaction that is rolled back and rethrown on any failure. A per-instance lock guards GetAll
 * and the insert methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace DeviceStorage
{
    public class Repository<T> : IRepository<T> where T : class, new()
    {
        private readonly SQLiteConnection db;
        /// <summary>
        /// The lock belongs to this repository instance, so two repositories sharing a connection
        /// do not block each other.
        /// </summary>
        private readonly object locker = new object();

        public Repository(SQLiteConnection db)
        {
            this.db = db;
        }

        public T Get(int id)
        {            
            // Looks up by primary key; sqlite-net's Find returns null when no row has that key.
            return db.Find<T>(id);
        }

        public T Get(Expression<Func<T, bool>> predicate)
        {
            return db.Find(predicate);
        }

        /// <summary>
        /// TValue only types the optional orderBy key; with both arguments null every row comes
        /// back unsorted, and ToList runs the query before returning.
        /// </summary>
        public IEnumerable<T> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null)
        {
            var query = db.Table<T>();
            if (predicate != null)
            {
                query = query.Where(predicate);
            }
            if (orderBy != null)
            {
                query = query.OrderBy(orderBy);
            }
            return query.ToList();
        }

        public IEnumerable<T> GetAll()
        {            
            lock (locker)
            {
                return db.Table<T>().Select(i => i).ToList();
            }
        }

        public T GetWithChildren(int id)
        {
            // An InvalidOperationException from the lookup becomes a null result, so callers must
            // check for null.
            try
            {
                return db.GetWithChildren<T>(id);
            }
            catch (System.InvalidOperationException)
            {
                return null;
            }
        }

        public IEnumerable<T> GetAllWithChildren()
        {
            // As in GetWithChildren, an InvalidOperationException yields null rather than an empty
            // list.
            try
            {
                return db.GetAllWithChildren<T>();
            }
            catch (System.InvalidOperationException)
            {
                return null;
            }
        }

        public void DeleteAll<TEntity>()
        {
            db.DeleteAll<TEntity>();            
        }

        public void InsertOrReplace(T entity)
        {
            lock (locker)
            {
                db.InsertOrReplace(entity);
            }
        }

        public void InsertAll(IEnumerable<T> entities)
        {
            try
            {
                lock (locker)
                {
                    // Begins a transaction only when none is already open on the connection.
                    if (!db.IsInTransaction)
                    {
                        db.BeginTransaction();
                    }
                    // The true argument makes the insert recurse into child relations.
                    db.InsertAllWithChildren(entities, true);

                    db.Commit();
                }
            }
            catch (Exception)
            {
                // Any failure, including one in Commit, undoes the batch, and the original
                // exception is rethrown unchanged.
                db.Rollback();
                throw;
            }
        }

        public void InsertOrReplaceAll(IEnumerable<T> entities)
        {
            try
            {
                lock (locker)
                {
                    if (!db.IsInTransaction)
                    {
                        db.BeginTransaction();
                    }
                    // Rows whose primary key already exists are replaced and the rest inserted,
                    // children included, as one committed batch.
                    db.InsertOrReplaceAllWithChildren(entities);

                    db.Commit();
                }
            }
            catch (Exception)
            {
                db.Rollback();
                throw;
            }
        }
    }
}
