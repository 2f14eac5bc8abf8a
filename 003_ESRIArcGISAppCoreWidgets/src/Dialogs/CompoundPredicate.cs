/*
 * Groups child predicates into one predicate, writes them into a query's WHERE clause and
 * recognizes three two-child shapes that can be shown as a single description. The shapes are a
 * subtype pair, a date range and a blank-string pair, and Description builds its text from a child
 * for these. Any change to the child collection raises a change notification for
 * UseCustomDescription, so bound views re-check which shape matches. Export walks the children in
 * order, putting each connector before its child and wrapping nested groups in parentheses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
    internal class CompoundPredicate : Predicate
    {
        private ObservableCollection<Predicate> _predicates;

        public CompoundPredicate()
        {
            _predicates = new ObservableCollection<Predicate>();
            _predicates.CollectionChanged += _predicates_CollectionChanged;
        }

        /// <summary>
        /// Adding, removing, replacing or resetting children can change which shape matches, so the
        /// view is told to re-read UseCustomDescription.
        /// </summary>
        private void _predicates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(() => UseCustomDescription);
        }

        public override bool IsSimple
        {
            get { return false; }
        }

        /// <summary>
        /// When this is false, Description returns null, so callers need another way to describe
        /// the group.
        /// </summary>
        public bool UseCustomDescription
        {
            get
            {
                return IsSubtypePredicate
                    || IsDateEqualOperatorPredicate
                    || IsStringNullOperatorPredicate;
            }
        }

        /// <summary>
        /// Needs exactly two simple children in this order: IsBlank then Equal, or IsNotBlank then
        /// NotEqual. A reversed pair does not match, and the values are not checked.
        /// </summary>
        public bool IsStringNullOperatorPredicate
        {
            get
            {
                if (Predicates.Count != 2)
                    return false;

                var simplePredicate1 = Predicates[0] as SimplePredicate;
                var simplePredicate2 = Predicates[1] as SimplePredicate;

                if (simplePredicate1 == null || simplePredicate2 == null)
                    return false;

                if (simplePredicate1.FieldOperator == ExpressionOperator.IsBlank
                    && simplePredicate2.FieldOperator == ExpressionOperator.Equal)
                    return true;
                if (simplePredicate1.FieldOperator == ExpressionOperator.IsNotBlank
                    && simplePredicate2.FieldOperator == ExpressionOperator.NotEqual)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Needs two children: a simple one without a Subtype, plus either a simple one with a
        /// Subtype or a compound one at index 1. The simple children may be in either order. For
        /// example, [compound, simple without subtype] gives false because the compound child is
        /// not at index 1.
        /// </summary>
        public bool IsSubtypePredicate
        {
            get
            {

                if (Predicates.Count != 2)
                    return false;

                var simplePredicate1 = Predicates.OfType<SimplePredicate>().FirstOrDefault(simplePredicate => simplePredicate.Subtype == null);

                Predicate subtypeOrCompoundPredicate = Predicates.OfType<SimplePredicate>().FirstOrDefault(simplePredicate => simplePredicate.Subtype != null);

                // Reached when neither child is a simple predicate with a Subtype. If both are
                // simple without a Subtype, index 1 is not compound and the result is false.
                if (subtypeOrCompoundPredicate == null)
                    subtypeOrCompoundPredicate = Predicates[1] as CompoundPredicate;
                
                return simplePredicate1 != null && subtypeOrCompoundPredicate != null;
            }
        }

        /// <summary>
        /// Both values must parse as DateTime, and the first operator must be GreaterThanOrEqual
        /// and the second LessThanOrEqual. The two dates are not compared with each other, and t is
        /// discarded.
        /// </summary>
        public bool IsDateEqualOperatorPredicate
        {
            get
            {
                if (Predicates.Count != 2)
                    return false;

                var simplePredicate1 = Predicates[0] as SimplePredicate;
                var simplePredicate2 = Predicates[1] as SimplePredicate;

                if (simplePredicate1 == null || simplePredicate2 == null)
                    return false;

                DateTime t;
                if (DateTime.TryParse(simplePredicate1.Value, out t) && DateTime.TryParse(simplePredicate2.Value, out t))
                {
                    if (simplePredicate1.FieldOperator == ExpressionOperator.GreaterThanOrEqual &&
                        simplePredicate2.FieldOperator == ExpressionOperator.LessThanOrEqual)
                        return true;
                }

                return false;
            }
        }

        public string Description
        {
            get
            {

                if (IsSubtypePredicate)
                {
                    var simplePredicate1 = Predicates.OfType<SimplePredicate>().FirstOrDefault(simplePredicate => simplePredicate.Subtype == null);

                    var simplePredicate2 = Predicates.OfType<SimplePredicate>().FirstOrDefault(simplePredicate => simplePredicate.Subtype != null);

                    // When the subtype side is a nested group, its first child is used. For a date
                    // range, that child is cloned and set to Equal so it reads as one date, and
                    // the clone leaves the tree unchanged.
                    if (simplePredicate2 == null && Predicates[1] is CompoundPredicate)
                    {
                        var compoundPredicate = Predicates[1] as CompoundPredicate;
                        if (compoundPredicate.IsDateEqualOperatorPredicate)
                        {
                            simplePredicate2 = ((SimplePredicate)compoundPredicate.Predicates[0]).Clone();
                            simplePredicate2.FieldOperator = ExpressionOperator.Equal;
                        }
                        else
                            simplePredicate2 = compoundPredicate.Predicates[0] as SimplePredicate;
                    }

                    // Replaces the first occurrence of the field's display name with "value:
                    // name". For example, description "Type is Road", display name "Type" and
                    // value "Highways" give "Highways: Type is Road". If the name is not found,
                    // the description is returned unchanged.
                    var fieldIndex = simplePredicate2.Description.IndexOf(simplePredicate2.Field.GetDisplayName());

                    if (fieldIndex < 0)
                        return simplePredicate2.Description;

                    else
                        return simplePredicate2.Description.Remove(
                            fieldIndex, 
                            simplePredicate2.Field.GetDisplayName().Length)
                            .Insert(fieldIndex,
                                    string.Format("{0}: {1}",
                                                  simplePredicate1.Value,
                                                  simplePredicate2.Field.GetDisplayName()));


                }
                if (IsDateEqualOperatorPredicate)
                {
                    // The range is described by its start child with Equal, and cloning keeps the
                    // stored child's operator intact.
                    var simplePredicate = ((SimplePredicate)Predicates[0]).Clone();
                    simplePredicate.FieldOperator = ExpressionOperator.Equal;
                    return simplePredicate.Description;
                }
                if (IsStringNullOperatorPredicate)
                {
                    var simplePredicate = ((SimplePredicate)Predicates[0]).Clone();
                    return simplePredicate.Description;
                }
                return null;
            }
        }

        /// <summary>
        /// The top-level group is written without surrounding parentheses.
        /// </summary>
        public override void ExportToQuery(Query query)
        {
            ExportToQuery(query, false);
        }

        /// <summary>
        /// Appends to query.WhereClause in child order. A connector's SQL text is written before
        /// its child only when the connector is set, so the first child normally adds none. For
        /// example, children A and OR-connected group (B, AND C) produce A, the OR text, then "("
        /// B, the AND text, C ")".
        /// </summary>
        private void ExportToQuery(Query query, bool useParenthesis)
        {
            if (useParenthesis)
                query.WhereClause += "(";

            foreach (var p in Predicates)
            {
                if (p.PredicateConnector != null)
                    query.WhereClause += " " + GetSqlString(p.PredicateConnector.Value) + " ";
                
                // The cast reaches the private overload so the nested group gets parentheses. A
                // plain virtual call would use the public override, which omits them.
                if (p is CompoundPredicate)
                    ((CompoundPredicate)p).ExportToQuery(query, true);
                else
                    p.ExportToQuery(query);
            }

            if (useParenthesis)
                query.WhereClause += ")";
        }

        public ObservableCollection<Predicate> Predicates
        {
            get { return _predicates; }
            private set
            {
                SetProperty(ref _predicates, value, "Predicates");
            }
        }
    }
}
