/*
 * Generic storage contract for one entity type: reads by id or predicate, with optional ordering
 * and child loading, plus bulk insert, replace and delete.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DeviceStorage
{
    public interface IRepository<T> where T : new()
    {
        IEnumerable<T> GetAll();
        IEnumerable<T> GetAllWithChildren();
        /// <summary>
        /// Both parameters default to null, so a call with no arguments takes the overloaded form
        /// that filters and orders nothing.
        /// </summary>
        IEnumerable<T> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null);
        T Get(Expression<Func<T, bool>> predicate);
        T Get(int id);
        T GetWithChildren(int id);
        void InsertOrReplace(T entity);
        void InsertAll(IEnumerable<T> entities);
        void InsertOrReplaceAll(IEnumerable<T> entities);
        void DeleteAll<T1>();
    }

 }
