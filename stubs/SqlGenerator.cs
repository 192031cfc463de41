// Part of the stand-in for System.Data.SQLite.EF6: turns the command trees of this project's queries
// (scan, filter, project, limit) and of its inserts, updates and deletes into SQLite statements.
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;

namespace System.Data.SQLite.EF6
{
    class SqlGenerator
    {
        static readonly Dictionary<DbExpressionKind, string> operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.And, "AND" }, { DbExpressionKind.Or, "OR" },
            { DbExpressionKind.Equals, "=" }, { DbExpressionKind.NotEquals, "<>" },
            { DbExpressionKind.LessThan, "<" }, { DbExpressionKind.LessThanOrEquals, "<=" },
            { DbExpressionKind.GreaterThan, ">" }, { DbExpressionKind.GreaterThanOrEquals, ">=" }
        };

        readonly SQLiteCommand command;

        // the variable of an insert, update or delete target, whose columns are named without an alias
        string target;

        public SqlGenerator(SQLiteCommand command)
        {
            this.command = command;
        }

        public string Generate(DbCommandTree tree)
        {
            DbQueryCommandTree query = tree as DbQueryCommandTree;
            if (query != null)
            {
                return Select(query.Query);
            }
            DbModificationCommandTree modification = (DbModificationCommandTree)tree;
            target = modification.Target.VariableName;
            string table = Table(modification.Target.Expression);
            DbInsertCommandTree insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                IEnumerable<DbSetClause> clauses = insert.SetClauses.Cast<DbSetClause>();
                string sql = "INSERT INTO " + table + " (" + string.Join(", ", clauses.Select(clause => Sql(clause.Property))) + ") VALUES ("
                    + string.Join(", ", clauses.Select(clause => Sql(clause.Value))) + ")";
                if (insert.Returning != null)
                {
                    sql += "; SELECT " + Columns(insert.Returning) + " FROM " + table + " WHERE rowid = last_insert_rowid()";
                }
                return sql;
            }
            DbUpdateCommandTree update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                return "UPDATE " + table + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>()
                    .Select(clause => Sql(clause.Property) + " = " + Sql(clause.Value))) + " WHERE " + Sql(update.Predicate);
            }
            return "DELETE FROM " + table + " WHERE " + Sql(((DbDeleteCommandTree)tree).Predicate);
        }

        static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        static string Table(DbExpression scan)
        {
            EntitySet set = (EntitySet)((DbScanExpression)scan).Target;
            return Quote(set.Table ?? set.Name);
        }

        string Source(DbExpressionBinding binding)
        {
            string source = binding.Expression.ExpressionKind == DbExpressionKind.Scan ? Table(binding.Expression) : "(" + Select(binding.Expression) + ")";
            return source + " AS " + Quote(binding.VariableName);
        }

        string Columns(DbExpression projection)
        {
            DbNewInstanceExpression row = (DbNewInstanceExpression)projection;
            IList<EdmProperty> properties = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((argument, i) => Sql(argument) + " AS " + Quote(properties[i].Name)));
        }

        /// <summary>
        /// This handles only scans, filters, projections and limits; sorts, joins, grouping and any
        /// other query node throw NotSupportedException, where System.Data.SQLite.EF6 translates
        /// them.
        /// </summary>
        string Select(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Table(expression);
                case DbExpressionKind.Filter:
                    DbFilterExpression filter = (DbFilterExpression)expression;
                    return "SELECT * FROM " + Source(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    DbProjectExpression project = (DbProjectExpression)expression;
                    return "SELECT " + Columns(project.Projection) + " FROM " + Source(project.Input);
                case DbExpressionKind.Limit:
                    DbLimitExpression limit = (DbLimitExpression)expression;
                    return Select(limit.Argument) + " LIMIT " + Sql(limit.Limit);
                default:
                    throw new NotSupportedException(expression.ExpressionKind.ToString());
            }
        }

        /// <summary>
        /// Anything other than properties, parameters, constants, null tests, Not and the eight
        /// operators in the table throws, so arithmetic, LIKE, casts and function calls fail here,
        /// though the real provider translates them.
        /// </summary>
        string Sql(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Property:
                    DbPropertyExpression property = (DbPropertyExpression)expression;
                    string column = Quote(property.Property.Name);
                    return property.Instance is DbVariableReferenceExpression variable && variable.VariableName != target
                        ? Quote(variable.VariableName) + "." + column : column;
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)expression).ParameterName;
                case DbExpressionKind.Constant:
                    // Each constant becomes a command parameter named p plus the current parameter
                    // count, where the real generator writes constants as SQL literals; with two
                    // tree parameters already added, the first constant becomes @p2.
                    string name = "p" + command.Parameters.Count;
                    command.Parameters.AddWithValue(name, ((DbConstantExpression)expression).Value);
                    return "@" + name;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)expression).Argument) + " IS NULL)";
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)expression).Argument) + ")";
                case DbExpressionKind.And:
                case DbExpressionKind.Or:
                case DbExpressionKind.Equals:
                case DbExpressionKind.NotEquals:
                case DbExpressionKind.LessThan:
                case DbExpressionKind.LessThanOrEquals:
                case DbExpressionKind.GreaterThan:
                case DbExpressionKind.GreaterThanOrEquals:
                    DbBinaryExpression binary = (DbBinaryExpression)expression;
                    return "(" + Sql(binary.Left) + " " + operators[expression.ExpressionKind] + " " + Sql(binary.Right) + ")";
                default:
                    throw new NotSupportedException(expression.ExpressionKind.ToString());
            }
        }
    }
}
