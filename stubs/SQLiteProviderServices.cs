// Stand-in for System.Data.SQLite.EF6, whose served build does not run with System.Data.SQLite 2.0.4 here:
// an Entity Framework 6 provider for SQLite, with a manifest of the store types the model uses (int, text, datetime)
// and a SQL generator for the command trees that this project's repositories produce.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Xml;

namespace System.Data.SQLite.EF6
{
    public class SQLiteProviderServices : DbProviderServices
    {
        public static readonly SQLiteProviderServices Instance = new SQLiteProviderServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            SQLiteCommand command = new SQLiteCommand();
            foreach (KeyValuePair<string, TypeUsage> parameter in commandTree.Parameters)
            {
                command.Parameters.Add(new SQLiteParameter(parameter.Key));
            }
            command.CommandText = new SqlGenerator(command).Generate(commandTree);
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "SQLite";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new SQLiteProviderManifest();
        }
    }

    public class SQLiteProviderManifest : DbXmlEnabledProviderManifest
    {
        public SQLiteProviderManifest()
            : base(XmlReader.Create(typeof(SQLiteProviderManifest).Assembly.GetManifestResourceStream("SQLiteProviderManifest.xml")))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            PrimitiveTypeKind kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            return TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(type => type.PrimitiveTypeKind == kind));
        }

        /// <summary>
        /// This throws for every information type, whereas the System.Data.SQLite.EF6 manifest
        /// returns its store schema definition and mapping here.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new NotSupportedException(informationType);
        }
    }
}
