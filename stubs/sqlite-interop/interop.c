/* Stand-in for SQLite.Interop.dll, the native part of System.Data.SQLite 1.0.115.5, which the package
   ships for linux-x64 only; SQLite.Interop.targets builds this on linux-arm64 over Debian's libsqlite3.
   Written from the managed System.Data.SQLite.dll's DllImports: each is exported under its hashed
   EntryPoint name. Left out (not in libsqlite3 or not used here): sqlite3_key/rekey, the win32_* calls
   and modules (virtual tables) written in .NET. */
#include <sqlite3.h>
#include <stdint.h>
#include <string.h>

/* The SQL functions EF6's generated SQL calls; registered on each connection opened with extension functions. */
static void last_rows_affected(sqlite3_context *c, int n, sqlite3_value **v)
{
    sqlite3_result_int(c, sqlite3_changes(sqlite3_context_db_handle(c)));
}

/* charindex(find, text[, start]): 1-based character position of find in text at or after start, 0 if none. */
static void charindex(sqlite3_context *c, int n, sqlite3_value **v)
{
    const char *f = (const char *)sqlite3_value_text(v[0]), *p = (const char *)sqlite3_value_text(v[1]);
    int start = n > 2 ? sqlite3_value_int(v[2]) : 1, pos = 1;
    size_t len;

    if (!f || !p || (n > 2 && sqlite3_value_type(v[2]) == SQLITE_NULL))
        return;
    for (len = strlen(f); ; pos++)
    {
        if (pos >= start && strncmp(p, f, len) == 0)
        {
            sqlite3_result_int(c, pos);
            return;
        }
        if (!*p)
            break;
        for (p++; (*p & 0xC0) == 0x80; p++)
            ;
    }
    sqlite3_result_int(c, 0);
}

/* reverse(text): the characters of text in reverse order. */
static void reverse(sqlite3_context *c, int n, sqlite3_value **v)
{
    const char *s = (const char *)sqlite3_value_text(v[0]);
    int len = sqlite3_value_bytes(v[0]), i, k;
    char *r;

    if (!s)
        return;
    if (!(r = sqlite3_malloc(len + 1)))
    {
        sqlite3_result_error_nomem(c);
        return;
    }
    for (i = 0; i < len; i += k)
    {
        for (k = 1; i + k < len && (s[i + k] & 0xC0) == 0x80; k++)
            ;
        memcpy(r + len - i - k, s + i, k);
    }
    sqlite3_result_text(c, r, len, sqlite3_free);
}

/* The package's own entry points. */
int sqlite3_open_interop(const char *name, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    int rc = sqlite3_open_v2(name, db, flags, vfs), f = SQLITE_UTF8 | SQLITE_DETERMINISTIC;

    if (rc == SQLITE_OK && extFuncs)
    {
        sqlite3_create_function(*db, "last_rows_affected", 0, SQLITE_UTF8, 0, last_rows_affected, 0, 0);
        sqlite3_create_function(*db, "charindex", 2, f, 0, charindex, 0, 0);
        sqlite3_create_function(*db, "charindex", 3, f, 0, charindex, 0, 0);
        sqlite3_create_function(*db, "reverse", 1, f, 0, reverse, 0, 0);
    }
    return rc;
}

int sqlite3_open16_interop(const char *name, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    int rc = sqlite3_open_interop(name, vfs, flags, extFuncs, db);

    return rc == SQLITE_OK ? sqlite3_exec(*db, "PRAGMA encoding = 'UTF-16'", 0, 0, 0) : rc;
}

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int n, sqlite3_stmt **stmt, const char **tail, int *remain)
{
    int rc;

    *tail = 0;
    rc = sqlite3_prepare_v2(db, sql, n, stmt, tail);
    *remain = *tail ? n - (int)(*tail - sql) : 0;
    return rc;
}

int sqlite3_create_function_interop(sqlite3 *db, const char *name, int nArgs, int enc, void *user,
    void (*func)(sqlite3_context *, int, sqlite3_value **), void (*step)(sqlite3_context *, int, sqlite3_value **),
    void (*final)(sqlite3_context *), int needCollSeq)
{
    return sqlite3_create_function(db, name, nArgs, enc, user, func, step, final);
}

/* The public API does not tell a function its collating sequence: none is reported, and compares are BINARY. */
const char *sqlite3_context_collseq_interop(sqlite3_context *c, int *type, int *enc, int *len)
{
    *type = *enc = *len = 0;
    return 0;
}

int sqlite3_context_collcompare_interop(sqlite3_context *c, const void *p1, int len1, const void *p2, int len2)
{
    int r = memcmp(p1, p2, len1 < len2 ? len1 : len2);

    return r ? r : len1 - len2;
}

/* Nor does it reach the cursors of a running statement: no table cursor is found. */
int sqlite3_table_cursor_interop(sqlite3_stmt *stmt, int db, int rootPage)
{
    return -1;
}

int sqlite3_cursor_rowid_interop(sqlite3_stmt *stmt, int cursor, sqlite3_int64 *rowid)
{
    return SQLITE_ERROR;
}

int sqlite3_table_column_metadata_interop(sqlite3 *db, const char *dbName, const char *table, const char *column,
    const char **type, const char **coll, int *notNull, int *pk, int *autoInc, int *typeLen, int *collLen)
{
    int rc;

    *type = *coll = 0;
    rc = sqlite3_table_column_metadata(db, dbName, table, column, type, coll, notNull, pk, autoInc);
    *typeLen = *type ? (int)strlen(*type) : 0;
    *collLen = *coll ? (int)strlen(*coll) : 0;
    return rc;
}

/* Sort order, conflict action (2, abort, for a unique index) and collation of one column of an index. */
int sqlite3_index_column_info_interop(sqlite3 *db, const char *schema, const char *index, const char *column,
    int *desc, int *onError, const char **coll, int *collLen)
{
    static __thread char collation[128];
    sqlite3_stmt *s;
    char *sql = sqlite3_mprintf("SELECT x.desc, x.coll, l.\"unique\" FROM \"%w\".sqlite_master m, "
        "pragma_index_list(m.tbl_name, %Q) l, pragma_index_xinfo(m.name, %Q) x "
        "WHERE m.type = 'index' AND m.name = %Q AND l.name = m.name AND x.name = %Q COLLATE NOCASE",
        schema, schema, schema, index, column);
    int rc = sqlite3_prepare_v2(db, sql, -1, &s, 0);

    sqlite3_free(sql);
    if (rc != SQLITE_OK)
        return rc;
    if ((rc = sqlite3_step(s)) == SQLITE_ROW)
    {
        *desc = sqlite3_column_int(s, 0);
        sqlite3_snprintf(sizeof collation, collation, "%s", sqlite3_column_text(s, 1));
        *onError = sqlite3_column_int(s, 2) ? 2 : 0;
        *coll = collation;
        *collLen = (int)strlen(collation);
        rc = SQLITE_OK;
    }
    else if (rc == SQLITE_DONE)
        rc = SQLITE_ERROR;
    sqlite3_finalize(s);
    return rc;
}

/* Strings with their length in bytes. */
#define LEN8(p) ((p) ? (int)strlen(p) : 0)
static int len16(const uint16_t *p)
{
    int n = 0;

    while (p && p[n])
        n++;
    return n * 2;
}
#define NAME(f, T, L) const T *f##_interop(sqlite3_stmt *s, int i, int *len) { const T *p = f(s, i); *len = L(p); return p; }
NAME(sqlite3_column_name, char, LEN8)
NAME(sqlite3_column_name16, void, len16)
NAME(sqlite3_column_decltype, char, LEN8)
NAME(sqlite3_column_decltype16, void, len16)
NAME(sqlite3_column_database_name, char, LEN8)
NAME(sqlite3_column_database_name16, void, len16)
NAME(sqlite3_column_table_name, char, LEN8)
NAME(sqlite3_column_table_name16, void, len16)
NAME(sqlite3_column_origin_name, char, LEN8)
NAME(sqlite3_column_origin_name16, void, len16)
NAME(sqlite3_bind_parameter_name, char, LEN8)

const void *sqlite3_column_text_interop(sqlite3_stmt *s, int i, int *len)
{
    const void *p = sqlite3_column_text(s, i);

    *len = sqlite3_column_bytes(s, i);
    return p;
}

const void *sqlite3_column_text16_interop(sqlite3_stmt *s, int i, int *len)
{
    const void *p = sqlite3_column_text16(s, i);

    *len = sqlite3_column_bytes16(s, i);
    return p;
}

const void *sqlite3_value_text_interop(sqlite3_value *v, int *len)
{
    const void *p = sqlite3_value_text(v);

    *len = sqlite3_value_bytes(v);
    return p;
}

const void *sqlite3_value_text16_interop(sqlite3_value *v, int *len)
{
    const void *p = sqlite3_value_text16(v);

    *len = sqlite3_value_bytes16(v);
    return p;
}

const char *sqlite3_errmsg_interop(sqlite3 *db, int *len)
{
    const char *p = sqlite3_errmsg(db);

    *len = LEN8(p);
    return p;
}

const char *interop_libversion(void)
{
    return "1.0.115.5";
}

const char *interop_sourceid(void)
{
    return "stubs/sqlite-interop over libsqlite3 " SQLITE_SOURCE_ID;
}

int interop_compileoption_used(const char *name)
{
    return 0;
}

const char *interop_compileoption_get(int n)
{
    return 0;
}

/* sqlite3_config and sqlite3_db_config take variable arguments; the managed side declares each shape it uses. */
int sqlite3_config_any(int op, intptr_t a, void *b)
{
    if (op == SQLITE_CONFIG_LOG)
        return sqlite3_config(op, (void *)a, b);
    if (op <= SQLITE_CONFIG_SERIALIZED)
        return sqlite3_config(op);
    return sqlite3_config(op, (int)a);
}

int sqlite3_db_config_any(sqlite3 *db, int op, intptr_t a, intptr_t b, intptr_t c)
{
    if (op == SQLITE_DBCONFIG_MAINDBNAME)
        return sqlite3_db_config(db, op, (const char *)a);
    if (op == SQLITE_DBCONFIG_LOOKASIDE)
        return sqlite3_db_config(db, op, (void *)a, (int)b, (int)c);
    return sqlite3_db_config(db, op, (int)a, (int *)b);
}

/* The exports: each hashed name jumps (aarch64) to the function it stands for, arguments untouched. */
#define F(hash, fn) __asm__(".text\n.globl " #hash "\n.type " #hash ", %function\n" #hash ": b " #fn "\n");

/* The package's own entry points (managed name = function above, or the plain function it amounts to). */
F(SIc2d8715ee8c9e908, interop_compileoption_get)
F(SIada7f27769d7f95b, interop_compileoption_used)
F(SI075258fe7332f5c9, interop_libversion)
F(SIab3ed5feb3c43f0c, interop_sourceid)
F(SI7cd7250399b1ea60, sqlite3_backup_finish) /* sqlite3_backup_finish_interop */
F(SIa9b758d3ae2e9aea, sqlite3_bind_parameter_name_interop)
F(SIf8090240c1414098, sqlite3_blob_close) /* sqlite3_blob_close_interop */
F(SI6e6c544c028b2de9, sqlite3_changes) /* sqlite3_changes_interop */
F(SIa1d7e21a548b910c, sqlite3_close_v2) /* sqlite3_close_interop */
F(SIeea5cda6d9846aa5, sqlite3_column_database_name16_interop)
F(SI7da3b9691a73b4a2, sqlite3_column_database_name_interop)
F(SI9ea49276dcf9849f, sqlite3_column_decltype16_interop)
F(SI8dd2c969f2a6a31e, sqlite3_column_decltype_interop)
F(SIc5d5610a73781fac, sqlite3_column_name16_interop)
F(SI64119fb980b7e962, sqlite3_column_name_interop)
F(SI57335d3e329eea8d, sqlite3_column_origin_name16_interop)
F(SIdeb28053ce71d5b4, sqlite3_column_origin_name_interop)
F(SI72b05b1ad5f34d61, sqlite3_column_table_name16_interop)
F(SI0fe7fecb92f1b44b, sqlite3_column_table_name_interop)
F(SIb84ee16d149e7562, sqlite3_column_text16_interop)
F(SIe2cb515ade8c0235, sqlite3_column_text_interop)
F(SIc0bb4eab77f5a999, sqlite3_context_collcompare_interop)
F(SI2b074e8cf29cb472, sqlite3_context_collseq_interop)
F(SIb391996b7b633820, sqlite3_create_function_interop)
F(SI050169b0f137dcac, sqlite3_cursor_rowid_interop)
F(SI9bf461db9bf83c22, sqlite3_errmsg_interop)
F(SIdbbe1b52f304f379, sqlite3_finalize) /* sqlite3_finalize_interop */
F(SI77ffe3fede90bfbb, sqlite3_index_column_info_interop)
F(SI24f5c83eaddd65e8, sqlite3_msize) /* sqlite3_malloc_size_interop */
F(SId00f524badf4f5cf, sqlite3_open16_interop)
F(SIfcfad09d1b0a60ec, sqlite3_open_interop)
F(SIdca7c218fe9393fb, sqlite3_prepare_interop)
F(SI7a4943591207dd14, sqlite3_reset) /* sqlite3_reset_interop */
F(SIc8c63d94dd03040b, sqlite3_table_column_metadata_interop)
F(SI349980d776ee39ac, sqlite3_table_cursor_interop)
F(SIa8e1a742a358dc07, sqlite3_value_text16_interop)
F(SI013768ea228eaf06, sqlite3_value_text_interop)
F(SIa069da76968b7553, sqlite3_config_any) /* sqlite3_config_none, _int, _log */
F(SIf4199c70bfb81a15, sqlite3_db_config_any) /* sqlite3_db_config_charptr, _int_refint, _intptr_two_ints */

/* Plain libsqlite3 functions (bind_uint, bind_uint64 and db_filename_bytes share an entry with their plain twin). */
F(SI79f6c64948ab63d2, sqlite3_aggregate_context)
F(SI12a7c0808f3f99f2, sqlite3_aggregate_count)
F(SI83d1cf4976f57337, sqlite3_backup_init)
F(SI9cb7692f61998485, sqlite3_backup_pagecount)
F(SIa2a6050a8dbd3b7a, sqlite3_backup_remaining)
F(SI8d676d5954c732bc, sqlite3_backup_step)
F(SId6deafdcc0c75049, sqlite3_bind_blob)
F(SI5b7374ef2d63d8eb, sqlite3_bind_double)
F(SIde347320a2d725fa, sqlite3_bind_int)
F(SI46481015c7f49c68, sqlite3_bind_int64)
F(SIa618e7f1e95b5c32, sqlite3_bind_null)
F(SI31a566678d8c54ab, sqlite3_bind_parameter_count)
F(SIb3f045f05d2d1b0e, sqlite3_bind_parameter_index)
F(SI2bc16556d60ccfcd, sqlite3_bind_text)
F(SI462a496f3247faf2, sqlite3_bind_text16)
F(SIc28b5d2d1f102994, sqlite3_blob_bytes)
F(SI00f2097672333949, sqlite3_blob_close)
F(SI327cfc7a6b1fd1fb, sqlite3_blob_open)
F(SIe25e8f29ef2a78eb, sqlite3_blob_read)
F(SI1ae480d1861ed022, sqlite3_blob_reopen)
F(SI674c3bc07fc17979, sqlite3_blob_write)
F(SI4ceb9ee614df7639, sqlite3_busy_handler)
F(SI8e33e5864c547f3f, sqlite3_busy_timeout)
F(SIf216ef3874529d42, sqlite3_changes)
F(SIa3401e98cbad673e, sqlite3_clear_bindings)
F(SIbc9b0b73a965892b, sqlite3_column_blob)
F(SId99ac2a61d035e11, sqlite3_column_bytes)
F(SI989b754accd7cddf, sqlite3_column_bytes16)
F(SIf8ee6276be88ce12, sqlite3_column_count)
F(SIa3f7b31190ce0815, sqlite3_column_double)
F(SIbff6307869d58daf, sqlite3_column_int)
F(SIf8364af380546f2d, sqlite3_column_int64)
F(SI4983499b64278231, sqlite3_column_type)
F(SIfd52d1389825aac4, sqlite3_commit_hook)
F(SIc3b0ae4f7a27b7a8, sqlite3_compileoption_get)
F(SIa26b8e5116b7d93b, sqlite3_compileoption_used)
F(SIf86df75514f4442f, sqlite3_create_collation)
F(SI61a330d2e855b61b, sqlite3_db_filename)
F(SI7f41c842e0d89557, sqlite3_db_handle)
F(SI989b06a5a9b937fe, sqlite3_db_readonly)
F(SIe68a75d48671c8a5, sqlite3_db_release_memory)
F(SI066df4a47deb7b95, sqlite3_db_status)
F(SIfdb97bb7d9d0d622, sqlite3_declare_vtab)
F(SI87a11c29fe1dc17b, sqlite3_enable_load_extension)
F(SI768767362ea03a94, sqlite3_enable_shared_cache)
F(SI45d842f2d2322061, sqlite3_errcode)
F(SIdfd4d81e1791b463, sqlite3_errstr)
F(SIdba35b6dcb77d463, sqlite3_exec)
F(SI03ee1370ff2172fd, sqlite3_extended_errcode)
F(SI07646c0ac405baf1, sqlite3_extended_result_codes)
F(SIb6d52d8cb2f1045a, sqlite3_file_control)
F(SIfc350ae509dc2b53, sqlite3_free)
F(SI3d45b939740dff51, sqlite3_get_autocommit)
F(SI3723ba2973e3b57b, sqlite3_interrupt)
F(SI3f596ca698b243fc, sqlite3_last_insert_rowid)
F(SI32b0162a49ae8729, sqlite3_libversion)
F(SI00b5de0dbe05adc8, sqlite3_libversion_number)
F(SI0e7c9abcb195c68c, sqlite3_limit)
F(SIdc2e4e1ccfa9a043, sqlite3_load_extension)
F(SI950480ab972e108d, sqlite3_log)
F(SIf8a71e249d9c661f, sqlite3_malloc)
F(SI6e539204336d5b4b, sqlite3_malloc64)
F(SI919f742193b92a4b, sqlite3_memory_highwater)
F(SIc001296960f3e921, sqlite3_memory_used)
F(SI1c7a7970970b9619, sqlite3_mprintf)
F(SI8a3a9f59ab5f24ee, sqlite3_msize) /* sqlite3_malloc_size_interop */
F(SIae9562605f0b7c06, sqlite3_next_stmt)
F(SI70e4ec628dd7e188, sqlite3_overload_function)
F(SI0a8f1a0337a9feb7, sqlite3_progress_handler)
F(SI19b2677a019ab7ab, sqlite3_realloc)
F(SI4bf5a93645714882, sqlite3_realloc64)
F(SI6d14611bb8b2c8bc, sqlite3_release_memory)
F(SIfca3960780d005fa, sqlite3_result_blob)
F(SI24bb313f312e2857, sqlite3_result_double)
F(SIca6f27da046939cc, sqlite3_result_error)
F(SI36e67160052f7f69, sqlite3_result_error16)
F(SI633e1c91fb9a8aa1, sqlite3_result_error_code)
F(SI943321d364f02e5d, sqlite3_result_error_nomem)
F(SI69d8a1d378771295, sqlite3_result_error_toobig)
F(SIcd6b4ac0aeff7202, sqlite3_result_int)
F(SI1527d54f96ad891e, sqlite3_result_int64)
F(SI21d24eac30bb9014, sqlite3_result_null)
F(SI9196a02c851acbfb, sqlite3_result_text)
F(SIc38599462746964c, sqlite3_result_text16)
F(SI23e7cf9c8e559e93, sqlite3_result_value)
F(SI4987aea8bdedf163, sqlite3_result_zeroblob)
F(SIea4313bfab0cfe57, sqlite3_rollback_hook)
F(SI2c7820fd77bf7594, sqlite3_set_authorizer)
F(SIa62692883d0c456a, sqlite3_shutdown)
F(SI609efcf96ea8408a, sqlite3_sourceid)
F(SI9c6d7cd7b7d38055, sqlite3_step)
F(SIb4089165600bb7f5, sqlite3_stmt_readonly)
F(SI824276b89178ecbe, sqlite3_trace)
F(SI3f8b1cdb4dc92eff, sqlite3_trace_v2)
F(SI546abd8b90c0f48d, sqlite3_update_hook)
F(SI4abff63f9a080046, sqlite3_value_blob)
F(SIea8388f7613ed158, sqlite3_value_bytes)
F(SIe7632ce587b97772, sqlite3_value_bytes16)
F(SI863e1ae0679961f5, sqlite3_value_double)
F(SIf356c1132676af25, sqlite3_value_int)
F(SIe57aa77c8884d3f9, sqlite3_value_int64)
F(SIa0f9dd1158cbfb0c, sqlite3_value_type)
F(SI979d7afd84d6f0ca, sqlite3changegroup_add)
F(SI150953dc62f0a879, sqlite3changegroup_add_strm)
F(SI12409cae6ddf2f1e, sqlite3changegroup_delete)
F(SI5c7fb49466251e7d, sqlite3changegroup_new)
F(SIc26100c97b176329, sqlite3changegroup_output)
F(SI50a9b553ac0b2e2a, sqlite3changegroup_output_strm)
F(SIcc134e65c80c0c61, sqlite3changeset_apply)
F(SIf8b1716e85b0e192, sqlite3changeset_apply_strm)
F(SI9662fa92cee70cf1, sqlite3changeset_concat)
F(SIec91f505db92f298, sqlite3changeset_concat_strm)
F(SI568a7d0a1f4d0ff4, sqlite3changeset_conflict)
F(SIf71b64d343ddea8b, sqlite3changeset_finalize)
F(SI5b2b3e8bff031a75, sqlite3changeset_fk_conflicts)
F(SI6cfa851319f410c1, sqlite3changeset_invert)
F(SI3d527d6e902c8427, sqlite3changeset_invert_strm)
F(SI52058dea2268cd04, sqlite3changeset_new)
F(SI783104ea11038afc, sqlite3changeset_next)
F(SIf21356bf3fa1a8ef, sqlite3changeset_old)
F(SI588da80b6a264802, sqlite3changeset_op)
F(SI9517b76a4f0b657e, sqlite3changeset_pk)
F(SI1bc1bc471c8cd143, sqlite3changeset_start)
F(SI2b5f6f3d24eb7ba3, sqlite3changeset_start_strm)
F(SI8162bd921f89d839, sqlite3changeset_start_v2)
F(SI2409c7e1eb500ce9, sqlite3changeset_start_v2_strm)
F(SI72621cc08869a205, sqlite3session_attach)
F(SIe6405dfd7b63ead9, sqlite3session_changeset)
F(SI88974d2e6bd51eff, sqlite3session_changeset_strm)
F(SIf499bb5c421377e7, sqlite3session_create)
F(SI6901b186cfd089f2, sqlite3session_delete)
F(SIecd4a7ef4a5968a1, sqlite3session_diff)
F(SIef12447577961bdf, sqlite3session_enable)
F(SI3efc17e9bbe52434, sqlite3session_indirect)
F(SI75fe921d50a95fe0, sqlite3session_isempty)
F(SI7164645d0504ae24, sqlite3session_memory_used)
F(SIb4e97c410be9a2cf, sqlite3session_patchset)
F(SIdc6920f226dceb74, sqlite3session_patchset_strm)
F(SI94d8f51c6c1db577, sqlite3session_table_filter)
