/*
 * Part of the plain stand-in for the native solver dcu3d56.dll (see dcu3d56.h): evaluation,
 * statuses and enquiries, moves. It solves nothing: an evaluation reads the model through the
 * application's callbacks, measures what the answers allow, reports the statuses that follow
 * from that and keeps the answers for the enquiries. A move hands the change asked for to the
 * application, keeps it and evaluates.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include "dcu3d56.h"

/* GType */
enum {
    G_POINT = 0, G_LINE, G_CIRCLE, G_PLANE, G_CYLINDER, G_SPHERE, G_SWEEP_SURFACE, G_PARAMETRIC_SURFACE,
    G_PARAMETRIC_CURVE, G_SPLINE_CURVE, G_SET, G_TORUS, G_CONE, G_ELLIPSE, G_SPLINE_SURFACE, G_SPIN_SURFACE,
    G_LINEAR_PATTERN, G_PATTERN_ARRAY, G_CIRCULAR_PATTERN, G_SWEEP_SPLINE_SURFACE, G_TYPES
};

/* DType */
enum { D_DISTANCE = 0, D_ANGLE = 1, D_RADIUS = 3, D_MAJOR_RADIUS = 10, D_MINOR_RADIUS = 11 };
/* GNodeStatus */
enum { G_UNKNOWN = 0, G_FIXED = 1, G_NOT_CHANGED = 7 };
/* DNodeStatus (its Unknown is 0, as in GNodeStatus) */
enum { D_NOT_SOLVED = 9, D_SOLVED = 10 };
/* SatisfiedStatus */
enum { SAT_INVALID_RESOLUTION, SAT_NOT_SATISFIED, SAT_UNSUPPORTED_TYPE, SAT_SATISFIED, SAT_NOT_CHECKED };
/* MeasuredStatus */
enum { MEAS_UNSUPPORTED_TYPE, MEAS_CANNOT_MEASURE, MEAS_MEASURED };
/* UnderdefinedGStatus */
enum { POSITION_UNDERDEFINED = 0x10 };
/* TransformStatus */
enum {
    NON_IDENTITY_TRANSFORM = 0x01, NON_ZERO_RADIUS_OFFSET = 0x02, NON_ZERO_MINOR_RADIUS_OFFSET = 0x04,
    NON_ZERO_HALF_ANGLE_OFFSET = 0x08, NON_ZERO_PATTERN_VALUE_OFFSET = 0x10
};
/* AbortCode */
enum { STARTING_NUMERICAL_SOLVING = 0 };
/* AbortResponse */
enum { ABORT_NOW = 0 };
/* SolveType */
enum { SOLVE_FULL, SOLVE_INCREMENTAL };
/* DebugMessageType */
enum { UNREGISTERED_FRUSTUM_FUNCTION = 0 };
/* DiscontinuitySide */
enum { SIDE_LOWER, SIDE_UPPER, NO_DISCONTINUITY };
/* EType */
enum { E_LINEAR, E_NON_LINEAR, E_LINEAR_INEQUALITY };
/* EquationStatus */
enum { EQUATION_OK = 0 };
/* VariableAngleReturn */
enum { ANGLE_VALUE = 1 };
/* TaskOutcome */
enum { TASK_OK, TASK_INVALID };
/* DragTransformation */
enum { DRAG_AXIAL_ROTATION = 1, DRAG_DO_NOT_MOVE = 7 };
/* DragResult */
enum { DRAG_SUCCEEDED, DRAG_FAILED };
/* MAndEOutcome */
enum { SOLVED_EXACTLY = 0, MOVE_FAILED = 2 };
/* UndoMode */
enum { UNDO_PREVIOUS = 1 };
/* ConsbalStatus */
enum { CONSBAL_COMPLETED = 0, CONSBAL_NOT_EVALUATED = 2 };
/* OverdefinedRegionsReturn */
enum { REGIONS_NOT_EVALUATED, NOT_OVERDEFINED, OVERDEFINED };
/* OverdefinedRegionType */
enum { REGION_GENERAL = 2 };
/* OverdefinedDStatus */
enum { OTHER_OVERDEFINED = 0x1 };
/* PieceType */
enum { PIECE_D_NODE = 0 };
/* DOFResultStatus */
enum { DOF_NOT_EVALUATED, DOF_UNKNOWN, DOF_SUCCEED };
/* RigidityInfo */
enum { RIGIDITY_NOT_EVALUATED, NOT_RIGID, RIGID_TO_FIXED, RIGIDITY_UNKNOWN };
/* CheckResult */
enum { CHECK_POSSIBLE, CHECK_UNKNOWN, CHECK_NOT_POSSIBLE, CHECK_NOT_EVALUATED };
/* ChiralityStatus */
enum { CHIRALITY_NOT_EVALUATED, NOT_CHANGEABLE, CHANGEABLE };

/* The changes a move can ask of a geometry. */
enum { CH_NONE, CH_TRANSFORM, CH_RADIUS, CH_MINOR_RADIUS, CH_HALF_ANGLE, CH_PATTERN_VALUE, CH_OTHER };

/* The callbacks, as the wrapper's internal delegates give them. */
typedef int (*fn_int)(void *a);
typedef double (*fn_scalar)(void *a);
typedef void (*fn_vector)(double *v, void *a);
typedef void (*fn_cone)(void *ag, double *pt, double *dir, double *r, double *s, double *c);
typedef void (*fn_torus)(void *ag, double *cen, double *ax, double *maj_r, double *min_r, int *type);
typedef void (*fn_ellipse)(void *ag, double *cen, double *ax, double *maj_ax, double *maj_r, double *min_r);
typedef void (*fn_pattern)(void *ag, double *value, double *dir, double *pt);
typedef void (*fn_two_vectors)(double *pt, double *dir, void *ag);
typedef int (*fn_limits)(double *t_low, double *t_up, void *ag);
typedef void (*fn_evaluator)(double *pt, double *p1, double *p2, void *ag, double t);
typedef void (*fn_discon_values)(void *ag, double *values);
typedef void (*fn_discon_data)(double *pt, double *p1, double *p2, void *ag, int index, double t, int side);
typedef int (*fn_planar)(double *pt, double *dir, void *ag);
typedef void (*fn_surface_limits)(int *u_type, double *u_low, double *u_up, int *v_type, double *v_low,
                                  double *v_up, void *ag);
typedef void (*fn_surface_evaluator)(double *q, double *qu, double *qv, double *quu, double *quv, double *qvv,
                                     void *ag, double u, double v);
typedef void (*fn_surface_n_discons)(void *ag, int *u_num, int *v_num);
typedef void (*fn_surface_discon_values)(void *ag, double *u_values, double *v_values);
typedef void (*fn_surface_discon_data)(double *p, double *pu, double *pv, double *puu, double *puv, double *pvv,
                                       void *ag, int u_index, int v_index, double u, double v, int u_side,
                                       int v_side);
typedef void (*fn_bounds)(void *ad, int *has_min, double *min, int *has_max, double *max);
typedef int (*fn_of_pair)(void *ad, void *ag);
typedef int (*fn_help_point)(double *hpt, void *ad, void *ag);
typedef void (*fn_help_point_update)(double *hpt, void *ad, void *ag);
typedef double (*fn_help_parameter)(void *ad, void *ag);
typedef void (*fn_help_parameter_update)(double hpar, void *ad, void *ag);
typedef void (*fn_help_parameters)(double *u, double *v, void *ad, void *ag);
typedef void (*fn_help_parameters_update)(double u, double v, void *ad, void *ag);
typedef int (*fn_ellipse_parameter)(void *ad, void *ag, double *t);
typedef int (*fn_directed)(void *ad, double *dir, void **gn);
typedef void (*fn_multipliers)(void *ad, int n_mult, double *multipliers);
typedef void (*fn_status)(int old_status, int new_status, void *a);
typedef void (*fn_satisfied)(int status, void *a);
typedef void (*fn_transform)(double *mat, void *ag);
typedef void (*fn_new_value)(double value, void *a);
typedef double (*fn_coefficient)(void *ae, void *av, void *ac);
typedef int (*fn_derivative)(void *ae, void *av, void *ac, double *df);
typedef int (*fn_residual)(void *ae, double *residual);
typedef int (*fn_angle_value)(void *av, double *value);
typedef void (*fn_regenerate)(void *ag);
typedef void (*fn_debug_message)(void *ap, int type, const char *message, const char *details);
typedef int (*fn_abort)(void *ap, int code);
typedef int (*fn_run_tasks)(void *ap, int n_tasks, void *task_manager);

#define CALL(s, slot, type) ((type)(s)->fn[slot])

/* What is kept for a node: the answers of the last evaluation and the moves since. */
typedef struct {
    int read;                   /* g: read in this evaluation */
    int complete;               /* g: every callback its type needs answered */
    int type;                   /* g: GType */
    double pos[3], dir[3];
    int has_pos, has_dir;
    double radius, minor_radius, half_angle, pattern_value;
    int has_radius, has_minor_radius;
    int dof;                    /* set: the answer of dof_of_set */
    double mat[16];             /* g: the transform accumulated by moves */
    double prev[16];            /* g: the same before the last evaluation */
    double offset[2];           /* g: the internal freedom offsets of moves */
    int offset_status;          /* g: the TransformStatus bit of offset[0] */
    int underdefined;           /* g: UnderdefinedGStatus last reported */
    int status;                 /* GNodeStatus (g, p, v) or DNodeStatus (d, r, e) last reported */
    int satisfied;              /* d, r, e: SatisfiedStatus last reported */
    int dtype;                  /* d, r: DType; e: EType */
    double value;               /* d, r: the dimension value; v: the variable value */
    int has_min, has_max;
    double min, max;
    int measured;               /* d, r, e: MeasuredStatus */
    double measure;             /* d, r: the measure; e: the residual */
    /* d, r: for each of its geometries, the answers about it */
    int dim_to[3];
    double help_point[3][3];
    int has_help_point[3];
    double help_parameter[3], help_u[3], help_v[3];
} ev_node;

typedef struct {
    int evaluated;
    unsigned long long signature;  /* of the model at the last evaluation */
    int tasks;                  /* tasks of the running evaluation; its address is the task manager */
    char reported[FN_COUNT];    /* missing callbacks reported in this evaluation */
} ev_system;

static const double identity[16] = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

/* ---------------------------------------------------------------- helpers */

static ev_node *node_ev(dcm_node *n)
{
    if (n->ev == NULL) {
        ev_node *e = calloc(1, sizeof *e);
        memcpy(e->mat, identity, sizeof identity);
        memcpy(e->prev, identity, sizeof identity);
        e->satisfied = SAT_NOT_CHECKED;
        n->ev = e;
    }
    return n->ev;
}

static ev_system *system_ev(dcm_system *s)
{
    if (s->ev == NULL)
        s->ev = calloc(1, sizeof(ev_system));
    return s->ev;
}

static int evaluated(dcm_system *s)
{
    return s != NULL && s->ev != NULL && ((ev_system *)s->ev)->evaluated;
}

void ev_node_erased(dcm_system *s, dcm_node *n)
{
    (void)s;
    free(n->ev);
    n->ev = NULL;
}

/* Whether the callback is registered; one that is not is reported, once an evaluation. */
static int need(dcm_system *s, int slot, const char *name)
{
    ev_system *sys = system_ev(s);
    if (s->fn[slot] != NULL)
        return 1;
    if (!sys->reported[slot] && s->fn[FN_INTEGRATION_DEBUG_MESSAGE] != NULL)
        CALL(s, FN_INTEGRATION_DEBUG_MESSAGE, fn_debug_message)(s->ap, UNREGISTERED_FRUSTUM_FUNCTION,
                                                                 "Unregistered frustum function", name);
    sys->reported[slot] = 1;
    return 0;
}

static double dot(const double *a, const double *b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }

static void sub(double *r, const double *a, const double *b)
{
    for (int i = 0; i < 3; i++)
        r[i] = a[i] - b[i];
}

static void unit(double *u, const double *a)
{
    double l = sqrt(dot(a, a));
    for (int i = 0; i < 3; i++)
        u[i] = l > 0.0 ? a[i] / l : 0.0;
}

static void cross(double *r, const double *a, const double *b)
{
    r[0] = a[1] * b[2] - a[2] * b[1];
    r[1] = a[2] * b[0] - a[0] * b[2];
    r[2] = a[0] * b[1] - a[1] * b[0];
}

/* The distance of p from the plane through q with normal n, signed along n. */
static double to_plane(const double *p, const double *q, const double *n)
{
    double d[3], u[3];
    sub(d, p, q);
    unit(u, n);
    return dot(d, u);
}

/* Matrices are 4x4, row by row, with the translation in the last column. */
static void multiply(double *r, const double *a, const double *b)
{
    double m[16];
    for (int i = 0; i < 4; i++)
        for (int j = 0; j < 4; j++)
            m[i * 4 + j] = a[i * 4] * b[j] + a[i * 4 + 1] * b[4 + j] + a[i * 4 + 2] * b[8 + j] +
                           a[i * 4 + 3] * b[12 + j];
    memcpy(r, m, sizeof m);
}

/* The inverse of a rigid transform. */
static void invert(double *r, const double *a)
{
    memcpy(r, identity, sizeof identity);
    for (int i = 0; i < 3; i++) {
        for (int j = 0; j < 3; j++)
            r[i * 4 + j] = a[j * 4 + i];
        r[i * 4 + 3] = -(a[i] * a[3] + a[4 + i] * a[7] + a[8 + i] * a[11]);
    }
}

static void translation(double *m, const double *t)
{
    memcpy(m, identity, sizeof identity);
    m[3] = t[0];
    m[7] = t[1];
    m[11] = t[2];
}

/* The rotation by angle about the axis through p along dir. */
static void rotation(double *m, const double *p, const double *dir, double angle)
{
    double u[3], c = cos(angle), s = sin(angle);
    unit(u, dir);
    double k[3][3] = { { 0, -u[2], u[1] }, { u[2], 0, -u[0] }, { -u[1], u[0], 0 } };
    memcpy(m, identity, sizeof identity);
    for (int i = 0; i < 3; i++) {
        for (int j = 0; j < 3; j++)
            m[i * 4 + j] = (i == j ? c : 0.0) + (1.0 - c) * u[i] * u[j] + s * k[i][j];
        m[i * 4 + 3] = p[i] - (m[i * 4] * p[0] + m[i * 4 + 1] * p[1] + m[i * 4 + 2] * p[2]);
    }
}

static int is_identity(const double *m)
{
    for (int i = 0; i < 16; i++)
        if (fabs(m[i] - identity[i]) > 1.0e-12)
            return 0;
    return 1;
}

static void mix(unsigned long long *h, unsigned long long v)
{
    *h = (*h ^ v) * 1099511628211ULL;
}

/* A fingerprint of the model: its nodes and how they hang together, not their answers. */
static unsigned long long model_signature(dcm_system *s)
{
    unsigned long long h = 14695981039346656037ULL;
    for (dcm_node *n = s->first; n != NULL; n = n->next) {
        mix(&h, (size_t)n);
        mix(&h, (unsigned long long)n->kind);
        for (int i = 0; i < 3; i++)
            mix(&h, (size_t)n->g[i]);
        mix(&h, (size_t)n->d);
        mix(&h, (size_t)n->set);
        mix(&h, (unsigned long long)n->fixed);
        mix(&h, (unsigned long long)n->n_terms);
        mix(&h, (unsigned long long)n->n_pattern);
    }
    return h;
}

static int solve_type(dcm_system *s)
{
    return evaluated(s) && ((ev_system *)s->ev)->signature == model_signature(s) ? SOLVE_INCREMENTAL : SOLVE_FULL;
}

/* Whether a dimension or radius touches geometry g, or a parameter on g. */
static int touched(dcm_system *s, dcm_node *g)
{
    for (dcm_node *m = s->first; m != NULL; m = m->next)
        for (int k = 0; k < 3 && (m->kind == KIND_D || m->kind == KIND_R); k++)
            if (m->g[k] != NULL && (m->g[k] == g || (m->g[k]->kind == KIND_P && m->g[k]->g[0] == g)))
                return 1;
    return 0;
}

static int ends_of(dcm_node *d)
{
    return d->kind == KIND_R ? 1 : d->dim_kind == DIM_D3 ? 3 : 2;
}

/* ---------------------------------------------------------------- measuring */

/*
 * Measures a dimension of the given type between geometries a and b, or the radius of a when b
 * is NULL: the distance between points, point and plane, point and line, parallel planes; the
 * angle between directions; the radius of a circle, sphere, cylinder, torus or ellipse.
 */
static int measure(int dtype, ev_node *a, ev_node *b, double *m)
{
    double d[3], u[3], v[3], c[3];
    if (dtype == D_RADIUS || dtype == D_MAJOR_RADIUS || dtype == D_MINOR_RADIUS) {
        int minor = dtype == D_MINOR_RADIUS;
        if (b != NULL || !a->complete || !(minor ? a->has_minor_radius : a->has_radius))
            return MEAS_CANNOT_MEASURE;
        *m = minor ? a->minor_radius : a->radius;
        return MEAS_MEASURED;
    }
    if (dtype != D_DISTANCE && dtype != D_ANGLE)
        return MEAS_UNSUPPORTED_TYPE;
    if (b == NULL || !a->complete || !b->complete)
        return MEAS_CANNOT_MEASURE;
    if (dtype == D_ANGLE) {
        if (!a->has_dir || !b->has_dir)
            return MEAS_CANNOT_MEASURE;
        unit(u, a->dir);
        unit(v, b->dir);
        *m = acos(fmax(-1.0, fmin(1.0, dot(u, v))));
        return MEAS_MEASURED;
    }
    if (b->type == G_POINT && a->type != G_POINT) {
        ev_node *t = a;
        a = b;
        b = t;
    }
    if (a->type == G_POINT && b->type == G_POINT) {
        sub(d, a->pos, b->pos);
        *m = sqrt(dot(d, d));
    } else if (a->type == G_POINT && b->type == G_PLANE) {
        *m = fabs(to_plane(a->pos, b->pos, b->dir));
    } else if (a->type == G_POINT && b->type == G_LINE) {
        sub(d, a->pos, b->pos);
        unit(u, b->dir);
        cross(c, d, u);
        *m = sqrt(dot(c, c));
    } else if (a->type == G_PLANE && b->type == G_PLANE) {
        unit(u, a->dir);
        unit(v, b->dir);
        cross(c, u, v);
        if (dot(c, c) > 1.0e-12)
            return MEAS_CANNOT_MEASURE;
        *m = fabs(to_plane(b->pos, a->pos, a->dir));
    } else {
        return MEAS_CANNOT_MEASURE;
    }
    return MEAS_MEASURED;
}

/*
 * Whether what was kept for a dimension, radius or equation is satisfied within res: a measure
 * equal to the value, a bounded dimension's measure within its bounds, a linear equation's
 * residual (sum of coefficient times value, plus the constant) zero, an inequality's not above
 * zero.
 */
static int judge(dcm_node *n, double res)
{
    ev_node *e = node_ev(n);
    int ok;
    if (e->measured == MEAS_UNSUPPORTED_TYPE)
        return SAT_UNSUPPORTED_TYPE;
    if (e->measured != MEAS_MEASURED)
        return SAT_NOT_SATISFIED;
    if (n->kind == KIND_E)
        ok = e->dtype == E_LINEAR_INEQUALITY ? e->measure <= res : fabs(e->measure) <= res;
    else if (n->dim_kind == DIM_BOUNDED && (e->has_min || e->has_max))
        ok = (!e->has_min || e->measure >= e->min - res) && (!e->has_max || e->measure <= e->max + res);
    else
        ok = fabs(e->measure - e->value) <= res;
    return ok ? SAT_SATISFIED : SAT_NOT_SATISFIED;
}

/* ---------------------------------------------------------------- reading */

static int vector(dcm_system *s, int slot, const char *name, void *a, double *v)
{
    if (!need(s, slot, name))
        return 0;
    CALL(s, slot, fn_vector)(v, a);
    return 1;
}

static int scalar(dcm_system *s, int slot, const char *name, void *a, double *v)
{
    if (!need(s, slot, name))
        return 0;
    *v = CALL(s, slot, fn_scalar)(a);
    return 1;
}

/*
 * The discontinuities of a curve, in two passes: their count, then their values into an array
 * of that size; then the data on each side of each. first is the count's slot, and the values'
 * and data's follow it.
 */
static void curve_discontinuities(dcm_system *s, void *ag, int first, const char *values_name,
                                  const char *data_name)
{
    double pt[3], p1[3], p2[3];
    if (s->fn[first] == NULL)
        return;
    int n = CALL(s, first, fn_int)(ag);
    if (n <= 0 || !need(s, first + 1, values_name))
        return;
    double *values = calloc((size_t)n, sizeof *values);
    CALL(s, first + 1, fn_discon_values)(ag, values);
    if (need(s, first + 2, data_name))
        for (int i = 0; i < n; i++)
            for (int side = SIDE_LOWER; side <= SIDE_UPPER; side++)
                CALL(s, first + 2, fn_discon_data)(pt, p1, p2, ag, i, values[i], side);
    free(values);
}

/* Sweep and spin surfaces: limits, the generator at them, direction or axis, discontinuities. */
static int read_swept(dcm_system *s, ev_node *e, void *ag)
{
    int sweep = e->type == G_SWEEP_SURFACE;
    int limits = sweep ? FN_SWEEP_LIMITS : FN_SPIN_LIMITS;
    int evaluator = sweep ? FN_SWEEP_EVALUATOR : FN_SPIN_EVALUATOR;
    double lo, hi, end[3], p1[3], p2[3], axis_point[3];
    int ok = need(s, limits, sweep ? "sweep_limits" : "spin_limits") &
             need(s, evaluator, sweep ? "sweep_evaluator" : "spin_evaluator");
    if (sweep) {
        e->has_dir = vector(s, FN_SWEEP_DIRECTION, "sweep_direction", ag, e->dir);
    } else if (need(s, FN_SPIN_AXIS, "spin_axis")) {
        CALL(s, FN_SPIN_AXIS, fn_two_vectors)(axis_point, e->dir, ag);
        e->has_dir = 1;
    }
    if (!ok)
        return 0;
    CALL(s, limits, fn_limits)(&lo, &hi, ag);
    CALL(s, evaluator, fn_evaluator)(e->pos, p1, p2, ag, lo);
    CALL(s, evaluator, fn_evaluator)(end, p1, p2, ag, hi);
    e->has_pos = 1;
    curve_discontinuities(s, ag, FN_SWEEP_N_DISCONS, "sweep_discon_values", "sweep_discon_data");
    return e->has_dir;
}

static int read_parametric_curve(dcm_system *s, ev_node *e, void *ag)
{
    double lo, hi, end[3], p1[3], p2[3], pt[3];
    if (s->fn[FN_PARAMETRIC_REGENERATE] != NULL)
        CALL(s, FN_PARAMETRIC_REGENERATE, fn_regenerate)(ag);
    if (!(need(s, FN_PARAMETRIC_CURVE_LIMITS, "parametric_curve_limits") &
          need(s, FN_PARAMETRIC_CURVE_EVALUATOR, "parametric_curve_evaluator")))
        return 0;
    CALL(s, FN_PARAMETRIC_CURVE_LIMITS, fn_limits)(&lo, &hi, ag);
    CALL(s, FN_PARAMETRIC_CURVE_EVALUATOR, fn_evaluator)(e->pos, p1, p2, ag, lo);
    CALL(s, FN_PARAMETRIC_CURVE_EVALUATOR, fn_evaluator)(end, p1, p2, ag, hi);
    e->has_pos = 1;
    curve_discontinuities(s, ag, FN_PCURVE_N_DISCONS, "pcurve_discon_values", "pcurve_discon_data");
    /* A planar curve gives the normal of its plane. */
    if (s->fn[FN_PARAMETRIC_CURVE_PLANAR] != NULL)
        e->has_dir = CALL(s, FN_PARAMETRIC_CURVE_PLANAR, fn_planar)(pt, e->dir, ag) == 1;
    return 1;
}

static int read_parametric_surface(dcm_system *s, ev_node *e, void *ag)
{
    int u_type, v_type, nu = 0, nv = 0;
    double u_lo, u_hi, v_lo, v_hi, d[6][3];
    if (s->fn[FN_PARAMETRIC_REGENERATE] != NULL)
        CALL(s, FN_PARAMETRIC_REGENERATE, fn_regenerate)(ag);
    if (!(need(s, FN_PARAMETRIC_SURFACE_LIMITS, "parametric_surface_limits") &
          need(s, FN_PARAMETRIC_SURFACE_EVALUATOR, "parametric_surface_evaluator")))
        return 0;
    CALL(s, FN_PARAMETRIC_SURFACE_LIMITS, fn_surface_limits)(&u_type, &u_lo, &u_hi, &v_type, &v_lo, &v_hi, ag);
    fn_surface_evaluator evaluate = CALL(s, FN_PARAMETRIC_SURFACE_EVALUATOR, fn_surface_evaluator);
    evaluate(e->pos, d[1], d[2], d[3], d[4], d[5], ag, u_lo, v_lo);
    evaluate(d[0], d[1], d[2], d[3], d[4], d[5], ag, u_hi, v_hi);
    e->has_pos = 1;
    if (s->fn[FN_PSURF_N_DISCONS] != NULL)
        CALL(s, FN_PSURF_N_DISCONS, fn_surface_n_discons)(ag, &nu, &nv);
    if ((nu <= 0 && nv <= 0) || !need(s, FN_PSURF_DISCON_VALUES, "psurf_discon_values"))
        return 1;
    double *u = calloc((size_t)(nu > 0 ? nu : 1), sizeof *u), *v = calloc((size_t)(nv > 0 ? nv : 1), sizeof *v);
    CALL(s, FN_PSURF_DISCON_VALUES, fn_surface_discon_values)(ag, u, v);
    /*
     * The data on each side of each discontinuity in u, at the lower v limit, then of each in v at
     * the lower u limit; the index in the other direction is -1.
     */
    if (need(s, FN_PSURF_DISCON_DATA, "psurf_discon_data")) {
        fn_surface_discon_data data = CALL(s, FN_PSURF_DISCON_DATA, fn_surface_discon_data);
        for (int i = 0; i < nu; i++)
            for (int side = SIDE_LOWER; side <= SIDE_UPPER; side++)
                data(d[0], d[1], d[2], d[3], d[4], d[5], ag, i, -1, u[i], v_lo, side, NO_DISCONTINUITY);
        for (int j = 0; j < nv; j++)
            for (int side = SIDE_LOWER; side <= SIDE_UPPER; side++)
                data(d[0], d[1], d[2], d[3], d[4], d[5], ag, -1, j, u_lo, v[j], NO_DISCONTINUITY, side);
    }
    free(u);
    free(v);
    return 1;
}

/* Reads geometry g by its type, as the application answers g_identify. */
static void read_geometry(dcm_system *s, dcm_node *g)
{
    ev_node *e = node_ev(g);
    void *ag = g->app;
    double r, sn, cs, axis[3], major_axis[3];
    int torus_type;
    e->read = 1;
    e->complete = e->has_pos = e->has_dir = e->has_radius = e->has_minor_radius = 0;
    if (!need(s, FN_G_IDENTIFY, "g_identify"))
        return;
    e->type = CALL(s, FN_G_IDENTIFY, fn_int)(ag);
    switch (e->type) {
    case G_POINT:
        e->complete = e->has_pos = vector(s, FN_POINT_POINT, "point_point", ag, e->pos);
        break;
    case G_LINE:
        e->has_pos = vector(s, FN_LINE_POINT, "line_point", ag, e->pos);
        e->has_dir = vector(s, FN_LINE_DIRECTION, "line_direction", ag, e->dir);
        e->complete = e->has_pos && e->has_dir;
        break;
    case G_CIRCLE:
        e->has_pos = vector(s, FN_CIRCLE_CENTER, "circle_center", ag, e->pos);
        e->has_dir = vector(s, FN_CIRCLE_AXIS, "circle_axis", ag, e->dir);
        e->has_radius = scalar(s, FN_CIRCLE_RADIUS, "circle_radius", ag, &e->radius);
        e->complete = e->has_pos && e->has_dir && e->has_radius;
        break;
    case G_PLANE:
        e->has_dir = vector(s, FN_PLANE_NORMAL, "plane_normal", ag, e->dir);
        e->has_pos = vector(s, FN_PLANE_POINT, "plane_point", ag, e->pos);
        e->complete = e->has_pos && e->has_dir;
        break;
    case G_CYLINDER:
        e->has_pos = vector(s, FN_CYLINDER_CENTER, "cylinder_center", ag, e->pos);
        e->has_dir = vector(s, FN_CYLINDER_AXIS, "cylinder_axis", ag, e->dir);
        e->has_radius = scalar(s, FN_CYLINDER_RADIUS, "cylinder_radius", ag, &e->radius);
        e->complete = e->has_pos && e->has_dir && e->has_radius;
        break;
    case G_SPHERE:
        e->has_pos = vector(s, FN_SPHERE_CENTER, "sphere_center", ag, e->pos);
        e->has_radius = scalar(s, FN_SPHERE_RADIUS, "sphere_radius", ag, &e->radius);
        e->complete = e->has_pos && e->has_radius;
        break;
    case G_CONE:
        /* s and c are taken as the sine and cosine of the half angle. */
        if (need(s, FN_CONE_DATA, "cone_data")) {
            CALL(s, FN_CONE_DATA, fn_cone)(ag, e->pos, e->dir, &r, &sn, &cs);
            e->half_angle = atan2(sn, cs);
            e->complete = e->has_pos = e->has_dir = 1;
        }
        break;
    case G_TORUS:
        if (need(s, FN_TORUS_DATA, "torus_data")) {
            CALL(s, FN_TORUS_DATA, fn_torus)(ag, e->pos, e->dir, &e->radius, &e->minor_radius, &torus_type);
            e->complete = e->has_pos = e->has_dir = e->has_radius = e->has_minor_radius = 1;
        }
        break;
    case G_ELLIPSE:
        if (need(s, FN_ELLIPSE_DATA, "ellipse_data")) {
            CALL(s, FN_ELLIPSE_DATA, fn_ellipse)(ag, e->pos, axis, major_axis, &e->radius, &e->minor_radius);
            memcpy(e->dir, axis, sizeof axis);
            e->complete = e->has_pos = e->has_dir = e->has_radius = e->has_minor_radius = 1;
        }
        break;
    case G_LINEAR_PATTERN:
    case G_CIRCULAR_PATTERN:
        if (need(s, FN_PATTERN_DATA, "pattern_data")) {
            CALL(s, FN_PATTERN_DATA, fn_pattern)(ag, &e->pattern_value, e->dir, e->pos);
            e->complete = e->has_pos = e->has_dir = 1;
        }
        break;
    case G_SET:
        if (need(s, FN_DOF_OF_SET, "dof_of_set")) {
            e->dof = CALL(s, FN_DOF_OF_SET, fn_int)(ag);
            e->complete = 1;
        }
        break;
    case G_SWEEP_SURFACE:
    case G_SPIN_SURFACE:
        e->complete = read_swept(s, e, ag);
        break;
    case G_PARAMETRIC_CURVE:
        e->complete = read_parametric_curve(s, e, ag);
        break;
    case G_PARAMETRIC_SURFACE:
        e->complete = read_parametric_surface(s, e, ag);
        break;
    default:
        /* Pattern arrays need no answers; splines are read by spline.c. */
        e->complete = 1;
        break;
    }
}

/*
 * A dimension or radius: its type and value, then once each the other dimension callbacks the
 * application registered, those about a geometry once for each of its geometries (an ellipse's
 * parameter starts from the help parameter); then its measure.
 */
static void read_dimension(dcm_system *s, dcm_node *d)
{
    ev_node *e = node_ev(d);
    void *ad = d->app, *gn = NULL;
    double dir[3], multipliers[3];
    int ends = ends_of(d);
    int ok = need(s, FN_DIMENSION_TYPE, "dimension_type") & need(s, FN_DIMENSION_VALUE, "dimension_value");
    if (ok) {
        e->dtype = CALL(s, FN_DIMENSION_TYPE, fn_int)(ad);
        e->value = CALL(s, FN_DIMENSION_VALUE, fn_scalar)(ad);
    }
    e->has_min = e->has_max = 0;
    if (s->fn[FN_DIMENSION_BOUNDS] != NULL)
        CALL(s, FN_DIMENSION_BOUNDS, fn_bounds)(ad, &e->has_min, &e->min, &e->has_max, &e->max);
    if (s->fn[FN_DIMENSION_ALIGN] != NULL)
        CALL(s, FN_DIMENSION_ALIGN, fn_int)(ad);
    if (s->fn[FN_TANGENT_ALIGNMENT] != NULL)
        CALL(s, FN_TANGENT_ALIGNMENT, fn_int)(ad);
    if (s->fn[FN_DIMENSION_SURFACE_ORIENTATION] != NULL)
        CALL(s, FN_DIMENSION_SURFACE_ORIENTATION, fn_int)(ad);
    if (s->fn[FN_DIMENSION_RIGID] != NULL)
        CALL(s, FN_DIMENSION_RIGID, fn_int)(ad);
    if (s->fn[FN_DIRECTED_DISTANCE] != NULL)
        CALL(s, FN_DIRECTED_DISTANCE, fn_directed)(ad, dir, &gn);
    if (s->fn[FN_PATTERN_MULTIPLIERS] != NULL)
        CALL(s, FN_PATTERN_MULTIPLIERS, fn_multipliers)(ad, 3, multipliers);
    for (int k = 0; k < ends; k++) {
        void *ag = d->g[k]->app;
        if (s->fn[FN_DIMENSION_TO_COMPONENT] != NULL)
            e->dim_to[k] = CALL(s, FN_DIMENSION_TO_COMPONENT, fn_of_pair)(ad, ag);
        if (s->fn[FN_DIMENSION_HALF_SPACE] != NULL)
            CALL(s, FN_DIMENSION_HALF_SPACE, fn_of_pair)(ad, ag);
        if (s->fn[FN_EQUAL_RADIUS_TYPE] != NULL)
            CALL(s, FN_EQUAL_RADIUS_TYPE, fn_of_pair)(ad, ag);
        e->has_help_point[k] = s->fn[FN_DIMENSION_POINT] != NULL;
        if (e->has_help_point[k])
            CALL(s, FN_DIMENSION_POINT, fn_help_point)(e->help_point[k], ad, ag);
        if (s->fn[FN_DIMENSION_PARAMETER] != NULL)
            e->help_parameter[k] = CALL(s, FN_DIMENSION_PARAMETER, fn_help_parameter)(ad, ag);
        if (s->fn[FN_DIMENSION_PARAMETERS] != NULL)
            CALL(s, FN_DIMENSION_PARAMETERS, fn_help_parameters)(&e->help_u[k], &e->help_v[k], ad, ag);
        if (s->fn[FN_ELLIPSE_DIMENSION_PARAMETER] != NULL)
            CALL(s, FN_ELLIPSE_DIMENSION_PARAMETER, fn_ellipse_parameter)(ad, ag, &e->help_parameter[k]);
    }
    e->measured = !ok || ends == 3 ? MEAS_CANNOT_MEASURE
                  : measure(e->dtype, node_ev(d->g[0]), ends == 2 ? node_ev(d->g[1]) : NULL, &e->measure);
}

/* A variable on an angle gives its angle value, one on another dimension or radius takes its value. */
static void read_variable(dcm_system *s, dcm_node *v)
{
    ev_node *e = node_ev(v);
    double value;
    if (v->d == NULL) {
        scalar(s, FN_VARIABLE_START_VALUE, "variable_start_value", v->app, &e->value);
        return;
    }
    e->value = node_ev(v->d)->value;
    if (node_ev(v->d)->dtype == D_ANGLE && s->fn[FN_VARIABLE_ANGLE_VALUE] != NULL &&
        CALL(s, FN_VARIABLE_ANGLE_VALUE, fn_angle_value)(v->app, &value) == ANGLE_VALUE)
        e->value = value;
}

/*
 * An equation: its type and constant; a linear one's residual is worked out from its
 * coefficients, a non-linear one's residual and derivatives are the application's.
 */
static void read_equation(dcm_system *s, dcm_node *n)
{
    ev_node *e = node_ev(n);
    void *ae = n->app;
    double c = 0.0, df;
    e->dtype = s->fn[FN_EQUATION_TYPE] != NULL ? CALL(s, FN_EQUATION_TYPE, fn_int)(ae) : E_LINEAR;
    if (n->has_constant)
        c = n->constant;
    else if (s->fn[FN_EQUATION_CONSTANT_VALUE] != NULL)
        c = CALL(s, FN_EQUATION_CONSTANT_VALUE, fn_scalar)(ae);
    e->measured = MEAS_CANNOT_MEASURE;
    if (e->dtype == E_NON_LINEAR) {
        if (need(s, FN_EQUATION_RESIDUAL, "equation_residual") &&
            CALL(s, FN_EQUATION_RESIDUAL, fn_residual)(ae, &e->measure) == EQUATION_OK)
            e->measured = MEAS_MEASURED;
        if (need(s, FN_EQUATION_DERIVATIVE_VALUE, "equation_derivative_value"))
            for (int i = 0; i < n->n_terms; i++)
                CALL(s, FN_EQUATION_DERIVATIVE_VALUE, fn_derivative)(ae, n->terms[i].v->app,
                                                                     n->terms[i].coefficient, &df);
        return;
    }
    e->measure = c;
    for (int i = 0; i < n->n_terms; i++) {
        dcm_term *t = &n->terms[i];
        double cf = t->value;
        if (!t->has_value) {
            if (!need(s, FN_EQUATION_COEFFICIENT_VALUE, "equation_coefficient_value"))
                return;
            cf = CALL(s, FN_EQUATION_COEFFICIENT_VALUE, fn_coefficient)(ae, t->v->app, t->coefficient);
        }
        e->measure += cf * node_ev(t->v)->value;
    }
    e->measured = MEAS_MEASURED;
}

/* ---------------------------------------------------------------- evaluating */

/* Keeps a node's new status and tells the application, when it changed. */
static void report_status(dcm_system *s, int slot, dcm_node *n, int *old_status, int new_status)
{
    if (*old_status == new_status)
        return;
    if (s->fn[slot] != NULL)
        CALL(s, slot, fn_status)(*old_status, new_status, n->app);
    *old_status = new_status;
}

/* Nothing moves the help points and parameters of a dimension: they go back as answered. */
static void hand_back_help(dcm_system *s, dcm_node *d)
{
    ev_node *e = node_ev(d);
    for (int k = 0; k < ends_of(d); k++) {
        void *ad = d->app, *ag = d->g[k]->app;
        if (e->has_help_point[k] && s->fn[FN_DIMENSION_POINT_UPDATE] != NULL)
            CALL(s, FN_DIMENSION_POINT_UPDATE, fn_help_point_update)(e->help_point[k], ad, ag);
        if (s->fn[FN_DIMENSION_PARAMETER] != NULL && s->fn[FN_DIMENSION_PARAMETER_UPDATE] != NULL)
            CALL(s, FN_DIMENSION_PARAMETER_UPDATE, fn_help_parameter_update)(e->help_parameter[k], ad, ag);
        if (s->fn[FN_DIMENSION_PARAMETERS] != NULL && s->fn[FN_DIMENSION_PARAMETERS_UPDATE] != NULL)
            CALL(s, FN_DIMENSION_PARAMETERS_UPDATE, fn_help_parameters_update)(e->help_u[k], e->help_v[k],
                                                                               ad, ag);
    }
}

static void report(dcm_system *s, dcm_node *n)
{
    ev_node *e = node_ev(n);
    int satisfied, slot;
    switch (n->kind) {
    case KIND_G:
        report_status(s, FN_G_STATUS, n, &e->status, n->fixed ? G_FIXED : G_NOT_CHANGED);
        report_status(s, FN_NEW_UNDERDEFINED_STATUS, n, &e->underdefined,
                      n->fixed || touched(s, n) ? 0 : POSITION_UNDERDEFINED);
        break;
    case KIND_P:
    case KIND_V:
        report_status(s, n->kind == KIND_P ? FN_P_STATUS : FN_V_STATUS, n, &e->status,
                      n->fixed ? G_FIXED : G_NOT_CHANGED);
        break;
    default:
        if (n->kind != KIND_E)
            hand_back_help(s, n);
        satisfied = judge(n, s->res_linear);
        report_status(s, n->kind == KIND_E ? FN_E_STATUS : FN_D_STATUS, n, &e->status,
                      satisfied == SAT_SATISFIED ? D_SOLVED : D_NOT_SOLVED);
        slot = n->kind == KIND_D ? FN_D_SATISFIED_STATUS : n->kind == KIND_R ? FN_R_SATISFIED_STATUS
                                                                           : FN_E_SATISFIED_STATUS;
        if (e->satisfied != satisfied && s->fn[slot] != NULL)
            CALL(s, slot, fn_satisfied)(satisfied, n->app);
        e->satisfied = satisfied;
        break;
    }
}

/*
 * Starts an evaluation: asks abort_continue, when registered, whether to go on, and keeps the
 * transforms as they stand for an undo. Answers 0 when the application says stop now.
 */
static int begin(dcm_system *s)
{
    ev_system *sys = system_ev(s);
    memset(sys->reported, 0, sizeof sys->reported);
    if (s->fn[FN_ABORT_CONTINUE] != NULL &&
        CALL(s, FN_ABORT_CONTINUE, fn_abort)(s->ap, STARTING_NUMERICAL_SOLVING) == ABORT_NOW)
        return 0;
    for (dcm_node *g = s->first; g != NULL; g = g->next)
        if (g->kind == KIND_G)
            memcpy(node_ev(g)->prev, node_ev(g)->mat, sizeof identity);
    return 1;
}

/*
 * Reads the model, geometry first: through the application's run_multiple_tasks when it is
 * registered, with one task a geometry, and by the stand-in itself for any task it left undone.
 * Then reports what changed and keeps what it read.
 */
static void finish(dcm_system *s)
{
    ev_system *sys = system_ev(s);
    dcm_node *n;
    int count = 0;
    for (n = s->first; n != NULL; n = n->next)
        if (n->kind == KIND_G) {
            node_ev(n)->read = 0;
            count++;
        }
    if (s->fn[FN_RUN_MULTIPLE_TASKS] != NULL && count > 0) {
        sys->tasks = count;
        CALL(s, FN_RUN_MULTIPLE_TASKS, fn_run_tasks)(s->ap, count, &sys->tasks);
        sys->tasks = 0;
    }
    for (n = s->first; n != NULL; n = n->next)
        if (n->kind == KIND_G && !node_ev(n)->read)
            read_geometry(s, n);
    for (n = s->first; n != NULL; n = n->next)
        if (n->kind == KIND_D || n->kind == KIND_R)
            read_dimension(s, n);
    for (n = s->first; n != NULL; n = n->next)
        if (n->kind == KIND_V)
            read_variable(s, n);
    for (n = s->first; n != NULL; n = n->next)
        if (n->kind == KIND_E)
            read_equation(s, n);
    for (n = s->first; n != NULL; n = n->next)
        report(s, n);
    if (s->fn[FN_ABORT_STOP] != NULL)
        CALL(s, FN_ABORT_STOP, fn_abort)(s->ap, STARTING_NUMERICAL_SOLVING);
    sys->evaluated = 1;
    sys->signature = model_signature(s);
}

/* The stand-in moves nothing, so the mode, the status flag and the geometry named change nothing. */
EXPORT void DCM3_evaluate(dcm_system *s, int mode)
{
    (void)mode;
    if (s == NULL)
        return;
    ENTER(s);
    if (begin(s))
        finish(s);
}

EXPORT void DCM3_evaluate_soft(dcm_system *s, int ng, void **gn, int mode)
{
    (void)ng;
    (void)gn;
    (void)mode;
    if (s == NULL)
        return;
    ENTER(s);
    if (begin(s))
        finish(s);
}

EXPORT int DCM3_re_evaluate(dcm_system *s, int status, int mode)
{
    (void)status;
    (void)mode;
    if (s == NULL)
        return SOLVE_FULL;
    ENTER(s);
    int type = solve_type(s);
    if (begin(s))
        finish(s);
    return type;
}

EXPORT int DCM3_re_evaluate_soft(dcm_system *s, int ng, void **gn, int status, int mode)
{
    (void)ng;
    (void)gn;
    (void)status;
    (void)mode;
    if (s == NULL)
        return SOLVE_FULL;
    ENTER(s);
    int type = solve_type(s);
    if (begin(s))
        finish(s);
    return type;
}

/* Full when the model changed since the last evaluation, else incremental. */
EXPORT int DCM3_next_re_evaluate_type2(dcm_system *s, int ng, void **gn, int mode)
{
    (void)ng;
    (void)gn;
    (void)mode;
    ENTER(s);
    return solve_type(s);
}

/* Forgets the evaluation results, the moves with them. */
EXPORT void DCM3_reset(dcm_system *s)
{
    if (s == NULL)
        return;
    ENTER(s);
    for (dcm_node *n = s->first; n != NULL; n = n->next)
        ev_node_erased(s, n);
    system_ev(s)->evaluated = 0;
}

/* Takes the geometry back to its transforms before the last evaluation, or before any move. */
EXPORT void DCM3_undo_evaluation(dcm_system *s, int um)
{
    double inverse[16], back[16];
    if (s == NULL)
        return;
    ENTER(s);
    for (dcm_node *g = s->first; g != NULL; g = g->next) {
        if (g->kind != KIND_G || g->ev == NULL)
            continue;
        ev_node *e = g->ev;
        const double *to = um == UNDO_PREVIOUS ? e->prev : identity;
        invert(inverse, e->mat);
        multiply(back, to, inverse);
        if (!is_identity(back) && s->fn[FN_TRANSFORM] != NULL)
            CALL(s, FN_TRANSFORM, fn_transform)(back, g->app);
        memcpy(e->mat, to, sizeof identity);
        memcpy(e->prev, e->mat, sizeof identity);
    }
}

/* Task n of the running evaluation reads the nth geometry. */
EXPORT int DCM3_run_single_task(dcm_system *s, void *task_manager, int n)
{
    if (s == NULL)
        return TASK_INVALID;
    ENTER(s);
    ev_system *sys = system_ev(s);
    if (task_manager != &sys->tasks || n < 0 || n >= sys->tasks)
        return TASK_INVALID;
    for (dcm_node *g = s->first; g != NULL; g = g->next)
        if (g->kind == KIND_G && n-- == 0)
            read_geometry(s, g);
    return TASK_OK;
}

/* ---------------------------------------------------------------- enquiries */

/* Before an evaluation each status is Unknown, which is 0 in GNodeStatus and DNodeStatus alike. */
#define STATUS(name, kind)                                                           \
    EXPORT int name(dcm_system *s, void *node)                                       \
    {                                                                                \
        ENTER(s);                                                                    \
        dcm_node *n = stub_find(s, node, kind);                                      \
        return n == NULL || n->ev == NULL ? G_UNKNOWN : ((ev_node *)n->ev)->status; \
    }
STATUS(DCM3_status_g, KIND_G)
STATUS(DCM3_status_d, KIND_D)
STATUS(DCM3_status_r, KIND_R)
STATUS(DCM3_status_v, KIND_V)
STATUS(DCM3_status_e, KIND_E)
STATUS(DCM3_status_p, KIND_P)

static int satisfied(dcm_system *s, dcm_node *n, double res_linear, double size)
{
    if (n == NULL || !evaluated(s))
        return SAT_NOT_CHECKED;
    if (res_linear <= 0.0 || size <= 0.0)
        return SAT_INVALID_RESOLUTION;
    return judge(n, res_linear);
}

#define SATISFIED(name, kind)                                                      \
    EXPORT int name(dcm_system *s, void *node, double res_linear, double size)     \
    {                                                                              \
        ENTER(s);                                                                  \
        return satisfied(s, stub_find(s, node, kind), res_linear, size);           \
    }
SATISFIED(DCM3_satisfied_d, KIND_D)
SATISFIED(DCM3_satisfied_r, KIND_R)
SATISFIED(DCM3_satisfied_e, KIND_E)

/* Every dimension, radius and equation satisfied; those of a type not measured do not count. */
EXPORT int DCM3_model_satisfied(dcm_system *s, int check_between_rigid, double res_linear, double size)
{
    (void)check_between_rigid;
    ENTER(s);
    if (!evaluated(s))
        return SAT_NOT_CHECKED;
    if (res_linear <= 0.0 || size <= 0.0)
        return SAT_INVALID_RESOLUTION;
    for (dcm_node *n = s->first; n != NULL; n = n->next)
        if ((n->kind == KIND_D || n->kind == KIND_R || n->kind == KIND_E) &&
            judge(n, res_linear) == SAT_NOT_SATISFIED)
            return SAT_NOT_SATISFIED;
    return SAT_SATISFIED;
}

/* The degrees of freedom of each geometry type (a set's are its answer to dof_of_set). */
static const int type_dof[G_TYPES] = { 3, 4, 6, 3, 5, 4, 6, 6, 6, 6, 0, 7, 6, 8, 6, 6, 1, 1, 1, 6 };

/*
 * The degrees of freedom of the unfixed geometry that moves by itself (not in a set), the
 * number of dimensions and radii, and the number of unfixed sets, the rigid bodies.
 */
EXPORT int DCM3_constraint_balance(dcm_system *s, int *d_of_f, int *constraints, int *rigid_body)
{
    ENTER(s);
    *d_of_f = *constraints = *rigid_body = 0;
    if (!evaluated(s))
        return CONSBAL_NOT_EVALUATED;
    for (dcm_node *n = s->first; n != NULL; n = n->next) {
        ev_node *e = node_ev(n);
        if (n->kind == KIND_D || n->kind == KIND_R) {
            (*constraints)++;
        } else if (n->kind == KIND_G && !n->fixed && n->set == NULL && e->read && e->type >= 0 &&
                   e->type < G_TYPES) {
            *d_of_f += e->type == G_SET ? e->dof : type_dof[e->type];
            *rigid_body += e->type == G_SET;
        }
    }
    return CONSBAL_COMPLETED;
}

EXPORT int DCM3_underdefined_status_g(dcm_system *s, void *gn)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G);
    return g == NULL || !evaluated(s) ? 0 : node_ev(g)->underdefined;
}

/* Two dimensions on the same pair of geometries overdefine it (information ones constrain nothing). */
static int same_pair(dcm_node *a, dcm_node *b)
{
    if (a == b || a->kind != KIND_D || b->kind != KIND_D || a->dim_kind == DIM_INFO || b->dim_kind == DIM_INFO ||
        a->dim_kind == DIM_D3 || b->dim_kind == DIM_D3)
        return 0;
    return (a->g[0] == b->g[0] && a->g[1] == b->g[1]) || (a->g[0] == b->g[1] && a->g[1] == b->g[0]);
}

/* The dimension that heads d's region: the first in the model on d's pair; NULL when d is in none. */
static dcm_node *region_head(dcm_system *s, dcm_node *d)
{
    dcm_node *head = NULL;
    int partnered = 0;
    for (dcm_node *m = s->first; m != NULL; m = m->next) {
        if (same_pair(m, d))
            partnered = 1;
        if (head == NULL && (m == d || same_pair(m, d)))
            head = m;
    }
    return partnered ? head : NULL;
}

EXPORT int DCM3_overdefined_status_d(dcm_system *s, void *dn)
{
    ENTER(s);
    dcm_node *d = stub_find(s, dn, KIND_D);
    return d != NULL && evaluated(s) && region_head(s, d) != NULL ? OTHER_OVERDEFINED : 0;
}

/* The heads of the regions, in the order of the model; answers how many there are. */
static int region_heads(dcm_system *s, int size, dcm_node **heads)
{
    int count = 0;
    for (dcm_node *d = s->first; d != NULL; d = d->next)
        if (d->kind == KIND_D && region_head(s, d) == d) {
            if (count < size)
                heads[count] = d;
            count++;
        }
    return count;
}

EXPORT int DCM3_overdefined_regions(dcm_system *s, int *n_regions)
{
    ENTER(s);
    *n_regions = 0;
    if (!evaluated(s))
        return REGIONS_NOT_EVALUATED;
    *n_regions = region_heads(s, 0, NULL);
    return *n_regions > 0 ? OVERDEFINED : NOT_OVERDEFINED;
}

/* One piece of a region, as the wrapper's DCM3_piece_data lays it out. */
typedef struct {
    void *dim;
    void *geom1;
    int geom1_dim_to;
    void *geom2;
    int geom2_dim_to;
    void *geom3;
    int geom3_dim_to;
    int type;
    void *id;
} piece_data;

/* The dimensions of the region headed by head, as a two-pass answer; the head is the region's id. */
static int pieces(dcm_system *s, dcm_node *head, int n_alloc, piece_data *pieces)
{
    int count = 0;
    for (dcm_node *d = s->first; d != NULL; d = d->next) {
        if (d != head && !same_pair(d, head))
            continue;
        if (count < n_alloc && pieces != NULL) {
            ev_node *e = node_ev(d);
            piece_data *p = &pieces[count];
            memset(p, 0, sizeof *p);
            p->dim = d->app;
            p->geom1 = d->g[0]->app;
            p->geom1_dim_to = e->dim_to[0];
            p->geom2 = d->g[1]->app;
            p->geom2_dim_to = e->dim_to[1];
            p->type = PIECE_D_NODE;
            p->id = head;
        }
        count++;
    }
    return count;
}

/* Regions are numbered from 0 in the order of the model. */
EXPORT int DCM3_get_overdefined_region(dcm_system *s, int region, int *od_region_type, int n_alloc,
                                       piece_data *piece_data_array)
{
    ENTER(s);
    *od_region_type = REGION_GENERAL;
    if (!evaluated(s) || region < 0)
        return 0;
    dcm_node **heads = malloc(sizeof *heads * (size_t)(s->n_nodes + 1));
    int count = region_heads(s, s->n_nodes, heads);
    int n = region < count ? pieces(s, heads[region], n_alloc, piece_data_array) : 0;
    free(heads);
    return n;
}

EXPORT int DCM3_get_pieces(dcm_system *s, void *id, int n_alloc, piece_data *piece_data_array)
{
    ENTER(s);
    dcm_node *d = stub_find(s, id, KIND_D);
    if (d == NULL || !evaluated(s) || region_head(s, d) != d)
        return 0;
    return pieces(s, d, n_alloc, piece_data_array);
}

/*
 * The freedoms left to a geometry: none when fixed, three rotations and three translations,
 * free in every direction, when nothing hangs on it; what a dimension leaves is not known.
 */
EXPORT int DCM3_underdefined_dof(dcm_system *s, void *set_gn, int *n_static_free_r, int *n_inst_r,
                                 int *n_static_free_t, int *n_inst_t, int *bp1_status, double *bp1,
                                 int *r_dir1_status, double *r_dir1, int *bp2_status, double *bp2,
                                 int *r_dir2_status, double *r_dir2, int *t_dir1_status, double *t_dir1,
                                 int *t_dir2_status, double *t_dir2)
{
    ENTER(s);
    dcm_node *g = stub_find(s, set_gn, KIND_G);
    double *vectors[] = { bp1, r_dir1, bp2, r_dir2, t_dir1, t_dir2 };
    for (int i = 0; i < 6; i++)
        memset(vectors[i], 0, 3 * sizeof(double));
    *n_static_free_r = *n_inst_r = *n_static_free_t = *n_inst_t = 0;
    *bp1_status = *r_dir1_status = *bp2_status = *r_dir2_status = *t_dir1_status = *t_dir2_status = 0;
    if (!evaluated(s))
        return DOF_NOT_EVALUATED;
    if (g == NULL || (!g->fixed && touched(s, g)))
        return DOF_UNKNOWN;
    if (!g->fixed)
        *n_static_free_r = *n_static_free_t = 3;
    return DOF_SUCCEED;
}

/* The transform accumulated by moves, identity otherwise, and the internal freedom offsets. */
EXPORT int DCM3_enquire_transform2(dcm_system *s, void *gn, double *mat, double *if1_offset, double *if2_offset)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G);
    memcpy(mat, identity, sizeof identity);
    *if1_offset = *if2_offset = 0.0;
    if (g == NULL || g->ev == NULL)
        return 0;
    ev_node *e = g->ev;
    memcpy(mat, e->mat, sizeof identity);
    *if1_offset = e->offset[0];
    *if2_offset = e->offset[1];
    return (is_identity(e->mat) ? 0 : NON_IDENTITY_TRANSFORM) | (e->offset[0] != 0.0 ? e->offset_status : 0) |
           (e->offset[1] != 0.0 ? NON_ZERO_MINOR_RADIUS_OFFSET : 0);
}

/* Whether a dimension or a set ties geometry a to geometry b. */
static int tied(dcm_system *s, dcm_node *a, dcm_node *b)
{
    if (a->set == b || b->set == a || (a->set != NULL && a->set == b->set))
        return 1;
    for (dcm_node *d = s->first; d != NULL; d = d->next)
        if (d->kind == KIND_D && (d->g[0] == a || d->g[1] == a || d->g[2] == a) &&
            (d->g[0] == b || d->g[1] == b || d->g[2] == b))
            return 1;
    return 0;
}

/* Geometry tied together moves together: groups are numbered from 1 by the first geometry in them. */
EXPORT int DCM3_transform_group(dcm_system *s, void *gn, int *tr_group)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G), *a, *b;
    int i, j, changed = 1;
    *tr_group = 0;
    if (g == NULL)
        return OUTCOME_INVALID_PARAMETERS;
    if (!evaluated(s))
        return OUTCOME_FAILED;
    char *in = calloc((size_t)s->n_nodes + 1, 1);
    for (a = s->first, i = 0; a != NULL; a = a->next, i++)
        in[i] = a == g;
    while (changed) {
        changed = 0;
        for (a = s->first, i = 0; a != NULL; a = a->next, i++)
            for (b = s->first, j = 0; b != NULL; b = b->next, j++)
                if (in[i] && !in[j] && a->kind == KIND_G && b->kind == KIND_G && tied(s, a, b))
                    in[j] = changed = 1;
    }
    for (a = s->first, i = 0; a != NULL; a = a->next, i++) {
        if (a->kind == KIND_G)
            (*tr_group)++;
        if (in[i])
            break;
    }
    free(in);
    return OUTCOME_SUCCEEDED;
}

EXPORT double DCM3_enquire_value(dcm_system *s, void *vn)
{
    ENTER(s);
    dcm_node *v = stub_find(s, vn, KIND_V);
    return v == NULL || v->ev == NULL ? 0.0 : ((ev_node *)v->ev)->value;
}

EXPORT double DCM3_enquire_pattern_value(dcm_system *s, void *gn)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G);
    return g == NULL || g->ev == NULL ? 0.0 : ((ev_node *)g->ev)->pattern_value;
}

/*
 * The transform to the pattern's instance at the first multiplier (1 when none is given): a
 * translation by value times multiplier along a linear pattern's direction, a rotation by it
 * about a circular pattern's axis.
 */
EXPORT int DCM3_enquire_pattern_transform(dcm_system *s, void *gn, int n_mult, double *mult_array, double *mat)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G);
    double u[3];
    memcpy(mat, identity, sizeof identity);
    if (g == NULL || !evaluated(s) || !node_ev(g)->has_dir)
        return 0;
    ev_node *e = node_ev(g);
    double amount = e->pattern_value * (n_mult > 0 ? mult_array[0] : 1.0);
    if (e->type == G_LINEAR_PATTERN) {
        unit(u, e->dir);
        for (int i = 0; i < 3; i++)
            u[i] *= amount;
        translation(mat, u);
    } else if (e->type == G_CIRCULAR_PATTERN) {
        rotation(mat, e->pos, e->dir, amount);
    }
    return is_identity(mat) ? 0 : NON_IDENTITY_TRANSFORM;
}

/* What evaluation kept for dimension dn at its end on geometry gn, or NULL. */
static ev_node *help_of(dcm_system *s, void *gn, void *dn, int *k)
{
    dcm_node *g = stub_find(s, gn, KIND_G), *d = stub_find(s, dn, KIND_D);
    if (g == NULL || d == NULL || !evaluated(s))
        return NULL;
    for (*k = 0; *k < ends_of(d); (*k)++)
        if (d->g[*k] == g)
            return node_ev(d);
    return NULL;
}

EXPORT void DCM3_enquire_help_point(dcm_system *s, void *gn, void *dn, double *loc)
{
    ENTER(s);
    int k;
    ev_node *e = help_of(s, gn, dn, &k);
    for (int i = 0; i < 3; i++)
        loc[i] = e == NULL ? 0.0 : e->help_point[k][i];
}

EXPORT double DCM3_enquire_help_parameter(dcm_system *s, void *gn, void *dn)
{
    ENTER(s);
    int k;
    ev_node *e = help_of(s, gn, dn, &k);
    return e == NULL ? 0.0 : e->help_parameter[k];
}

EXPORT void DCM3_enquire_help_parameters(dcm_system *s, void *gn, void *dn, double *u, double *v)
{
    ENTER(s);
    int k;
    ev_node *e = help_of(s, gn, dn, &k);
    *u = e == NULL ? 0.0 : e->help_u[k];
    *v = e == NULL ? 0.0 : e->help_v[k];
}

EXPORT int DCM3_rigidity_status(dcm_system *s, void *gn)
{
    ENTER(s);
    dcm_node *g = stub_find(s, gn, KIND_G);
    if (!evaluated(s))
        return RIGIDITY_NOT_EVALUATED;
    if (g == NULL)
        return RIGIDITY_UNKNOWN;
    return g->fixed || (g->set != NULL && g->set->fixed) ? RIGID_TO_FIXED : NOT_RIGID;
}

EXPORT int DCM3_measured_value(dcm_system *s, void *dn, double *value)
{
    ENTER(s);
    dcm_node *d = stub_find(s, dn, KIND_D);
    *value = 0.0;
    if (d == NULL || !evaluated(s))
        return MEAS_CANNOT_MEASURE;
    ev_node *e = node_ev(d);
    if (e->measured == MEAS_MEASURED)
        *value = e->measure;
    return e->measured;
}

/*
 * Whether dimension ad, which need not be in the model, holds between gn1 and gn2 as the last
 * evaluation read them.
 */
EXPORT int DCM3_check(dcm_system *s, void *ad, void *gn1, void *gn2)
{
    ENTER(s);
    dcm_node *g1 = stub_find(s, gn1, KIND_G), *g2 = stub_find(s, gn2, KIND_G);
    double m;
    if (!evaluated(s))
        return CHECK_NOT_EVALUATED;
    if (ad == NULL || g1 == NULL || g2 == NULL ||
        !(need(s, FN_DIMENSION_TYPE, "dimension_type") & need(s, FN_DIMENSION_VALUE, "dimension_value")))
        return CHECK_UNKNOWN;
    int dtype = CALL(s, FN_DIMENSION_TYPE, fn_int)(ad);
    double value = CALL(s, FN_DIMENSION_VALUE, fn_scalar)(ad);
    if (measure(dtype, node_ev(g1), node_ev(g2), &m) != MEAS_MEASURED)
        return CHECK_UNKNOWN;
    return fabs(m - value) <= s->res_linear ? CHECK_POSSIBLE : CHECK_NOT_POSSIBLE;
}

/* ---------------------------------------------------------------- moving */

/* Hands a new value to the application through slot, keeping its change from old as an offset. */
static int new_value(dcm_system *s, dcm_node *g, int slot, const char *name, double value, double *old,
                     int offset, int offset_status)
{
    ev_node *e = node_ev(g);
    if (!need(s, slot, name))
        return 0;
    CALL(s, slot, fn_new_value)(value, g->app);
    e->offset[offset] += value - *old;
    if (offset == 0)
        e->offset_status = offset_status;
    *old = value;
    return 1;
}

/*
 * Applies a change to unfixed geometry g and keeps it: a transform by mat, a new radius, minor
 * radius, half angle or pattern value, or another value for the variable side of p (or of g).
 * Answers whether it was applied.
 */
static int apply(dcm_system *s, dcm_node *g, int change, const double *mat, double value, dcm_node *p)
{
    if (g == NULL)
        return 0;
    if (change == CH_NONE)
        return 1;
    if (g->fixed)
        return 0;
    ev_node *e = node_ev(g);
    switch (change) {
    case CH_TRANSFORM:
        if (mat == NULL || !need(s, FN_TRANSFORM, "transform"))
            return 0;
        CALL(s, FN_TRANSFORM, fn_transform)((double *)mat, g->app);
        multiply(e->mat, mat, e->mat);
        return 1;
    case CH_RADIUS:
        return new_value(s, g, FN_SET_RADIUS, "set_radius", value, &e->radius, 0, NON_ZERO_RADIUS_OFFSET);
    case CH_MINOR_RADIUS:
        return new_value(s, g, FN_SET_MINOR_RADIUS, "set_minor_radius", value, &e->minor_radius, 1, 0);
    case CH_HALF_ANGLE:
        return new_value(s, g, FN_SET_HALF_ANGLE, "set_half_angle", value, &e->half_angle, 0,
                         NON_ZERO_HALF_ANGLE_OFFSET);
    case CH_PATTERN_VALUE:
        return new_value(s, g, FN_PATTERN_NEW_VALUE, "pattern_new_value", value, &e->pattern_value, 0,
                         NON_ZERO_PATTERN_VALUE_OFFSET);
    case CH_OTHER:
        if (!need(s, FN_VARIABLE_NEW_VALUE, "variable_new_value"))
            return 0;
        CALL(s, FN_VARIABLE_NEW_VALUE, fn_new_value)(value, (p != NULL ? p : g)->app);
        return 1;
    }
    return 0;
}

/* DragTransformation: Translation, AxialRotation, General, Radius, MinorRadius, HalfAngle, AlongCurve,
 * DoNotMove */
static int drag_change(int dt)
{
    static const int changes[] = { CH_TRANSFORM, CH_TRANSFORM, CH_TRANSFORM, CH_RADIUS, CH_MINOR_RADIUS,
                                   CH_HALF_ANGLE, CH_OTHER, CH_NONE };
    return dt >= 0 && dt <= DRAG_DO_NOT_MOVE ? changes[dt] : -1;
}

/* MoveEvalChange: Transform, Radius, MajorRadius, MinorRadius, HalfAngle, PatternValue */
static int move_change(int target)
{
    static const int changes[] = { CH_TRANSFORM, CH_RADIUS, CH_RADIUS, CH_MINOR_RADIUS, CH_HALF_ANGLE,
                                   CH_PATTERN_VALUE };
    return target >= 0 && target < 6 ? changes[target] : -1;
}

/*
 * The plane that a distance dimension holds the unfixed point g from: g may lie on either side
 * of it, the two roots of the dimension.
 */
static dcm_node *mirror_of(dcm_system *s, dcm_node *g)
{
    if (g == NULL || g->fixed || node_ev(g)->type != G_POINT || !node_ev(g)->complete)
        return NULL;
    for (dcm_node *d = s->first; d != NULL; d = d->next) {
        if (d->kind != KIND_D || d->dim_kind == DIM_D3 || d->dim_kind == DIM_DP ||
            node_ev(d)->dtype != D_DISTANCE)
            continue;
        dcm_node *other = d->g[0] == g ? d->g[1] : d->g[1] == g ? d->g[0] : NULL;
        if (other != NULL && node_ev(other)->type == G_PLANE && node_ev(other)->complete)
            return other;
    }
    return NULL;
}

/* Root 0 is the side of the plane its normal points to; a change moves the point to its mirror image. */
static int chirality(dcm_system *s, void *gn, int *n_roots, int *current_root, int change)
{
    dcm_node *g = stub_find(s, gn, KIND_G), *plane;
    double u[3], t[3], m[16];
    *n_roots = *current_root = 0;
    if (!evaluated(s))
        return CHIRALITY_NOT_EVALUATED;
    *n_roots = 1;
    if ((plane = mirror_of(s, g)) == NULL)
        return NOT_CHANGEABLE;
    ev_node *e = node_ev(g), *p = node_ev(plane);
    double side = to_plane(e->pos, p->pos, p->dir);
    if (change) {
        unit(u, p->dir);
        for (int i = 0; i < 3; i++)
            t[i] = -2.0 * side * u[i];
        translation(m, t);
        if (!apply(s, g, CH_TRANSFORM, m, 0.0, NULL))
            return NOT_CHANGEABLE;
        for (int i = 0; i < 3; i++)
            e->pos[i] += t[i];
        side = -side;
    }
    *n_roots = 2;
    *current_root = side < 0.0;
    return CHANGEABLE;
}

EXPORT int DCM3_enquire_chirality(dcm_system *s, void *gn, int *n_roots, int *current_root)
{
    ENTER(s);
    return chirality(s, gn, n_roots, current_root, 0);
}

EXPORT int DCM3_change_chirality(dcm_system *s, void *gn, int *n_roots, int *current_root)
{
    ENTER(s);
    return chirality(s, gn, n_roots, current_root, 1);
}

/*
 * The drags: each starts an evaluation, applies what it asks and evaluates; it answers the
 * solve type, Full when the model changed since the last evaluation, and fails when the
 * application stops it or a change could not be applied. Modes and options change nothing here.
 */
static int drag_begin(dcm_system *s, int *type, int *res)
{
    *res = DRAG_FAILED;
    *type = solve_type(s);
    return s != NULL && begin(s);
}

static int drag_end(dcm_system *s, int type, int applied, int *res)
{
    finish(s);
    *res = applied ? DRAG_SUCCEEDED : DRAG_FAILED;
    return type;
}

/* The same matrix for each geometry, whatever the drag transformation but DoNotMove. */
EXPORT int DCM3_dynamic_evaluate(dcm_system *s, int n_geom, void **gn, double *mat, int *res, int dt, int mode,
                                 int opt)
{
    (void)mode;
    (void)opt;
    ENTER(s);
    int type, applied = 1;
    if (!drag_begin(s, &type, res))
        return type;
    for (int i = 0; i < n_geom; i++)
        applied &= apply(s, stub_find(s, gn[i], KIND_G), dt == DRAG_DO_NOT_MOVE ? CH_NONE : CH_TRANSFORM, mat,
                         0.0, NULL);
    return drag_end(s, type, applied, res);
}

/* A matrix for each geometry; the axes are the application's business. */
EXPORT int DCM3_dynamic_evaluate2(dcm_system *s, int n_geom, void **gn, int n_axes, void **gn_axes, double **mat,
                                  int *res, int dt, int mode, int opt)
{
    (void)n_axes;
    (void)gn_axes;
    (void)mode;
    (void)opt;
    ENTER(s);
    int type, applied = 1;
    if (!drag_begin(s, &type, res))
        return type;
    for (int i = 0; i < n_geom; i++)
        applied &= apply(s, stub_find(s, gn[i], KIND_G), dt == DRAG_DO_NOT_MOVE ? CH_NONE : CH_TRANSFORM,
                         mat != NULL ? mat[i] : NULL, 0.0, NULL);
    return drag_end(s, type, applied, res);
}

/* A matrix or a value for each geometry, as its own drag transformation says. */
EXPORT int DCM3_dynamic_evaluate3(dcm_system *s, int n_geom, void **gn, int n_axes, void **gn_axes, double **mat,
                                  double *val, int *res, int *dt, int mode, int opt)
{
    (void)n_axes;
    (void)gn_axes;
    (void)mode;
    (void)opt;
    ENTER(s);
    int type, applied = 1;
    if (!drag_begin(s, &type, res))
        return type;
    for (int i = 0; i < n_geom; i++)
        applied &= apply(s, stub_find(s, gn[i], KIND_G), drag_change(dt[i]), mat != NULL ? mat[i] : NULL,
                         val != NULL ? val[i] : 0.0, NULL);
    return drag_end(s, type, applied, res);
}

/*
 * Drags g by delta against the direction or axis of ref as the last evaluation read it: along it
 * or about it, or changes a radius, minor radius or half angle by delta; along a curve, delta (or
 * the parameter of p) is the new value.
 */
static int drag_by(dcm_system *s, dcm_node *g, dcm_node *ref, int dt, double delta, dcm_node *p, double parameter)
{
    double m[16], t[3];
    int change = drag_change(dt);
    if (g == NULL)
        return 0;
    ev_node *e = node_ev(g);
    switch (change) {
    case CH_TRANSFORM:
        if (ref == NULL || !node_ev(ref)->has_dir)
            return 0;
        if (dt == DRAG_AXIAL_ROTATION) {
            rotation(m, node_ev(ref)->pos, node_ev(ref)->dir, delta);
        } else {
            unit(t, node_ev(ref)->dir);
            for (int i = 0; i < 3; i++)
                t[i] *= delta;
            translation(m, t);
        }
        return apply(s, g, change, m, 0.0, NULL);
    case CH_RADIUS:
        return apply(s, g, change, NULL, e->radius + delta, NULL);
    case CH_MINOR_RADIUS:
        return apply(s, g, change, NULL, e->minor_radius + delta, NULL);
    case CH_HALF_ANGLE:
        return apply(s, g, change, NULL, e->half_angle + delta, NULL);
    }
    return apply(s, g, change, NULL, p != NULL ? parameter : delta, p);
}

EXPORT int DCM3_dynamic_evaluate4(dcm_system *s, int n_geom, void **gnset, void **gn_dir, double *delta_array,
                                  int *dt_array, int *opt_array, int *res, int mode)
{
    (void)opt_array;
    (void)mode;
    ENTER(s);
    int type, applied = 1;
    if (!drag_begin(s, &type, res))
        return type;
    for (int i = 0; i < n_geom; i++)
        applied &= drag_by(s, stub_find(s, gnset[i], KIND_G), stub_find(s, gn_dir[i], KIND_G), dt_array[i],
                           delta_array[i], NULL, 0.0);
    return drag_end(s, type, applied, res);
}

EXPORT int DCM3_dynamic_evaluate5(dcm_system *s, int n_geom, void **gnset, void **gn_ref, double *delta_array,
                                  void **pnode_array, double *parameter_array, int *dt_array, int *opt_array,
                                  int *res, int mode)
{
    (void)opt_array;
    (void)mode;
    ENTER(s);
    int type, applied = 1;
    if (!drag_begin(s, &type, res))
        return type;
    for (int i = 0; i < n_geom; i++)
        applied &= drag_by(s, stub_find(s, gnset[i], KIND_G), stub_find(s, gn_ref[i], KIND_G), dt_array[i],
                           delta_array[i], pnode_array != NULL ? stub_find(s, pnode_array[i], KIND_P) : NULL,
                           parameter_array != NULL ? parameter_array[i] : 0.0);
    return drag_end(s, type, applied, res);
}

/* Moves the point of g, as the application gives it now, onto the ray through pt along dir. */
static int drag_onto_ray(dcm_system *s, dcm_node *g, const double *pt, const double *dir)
{
    double u[3], d[3], t[3], m[16];
    if (g == NULL)
        return 0;
    read_geometry(s, g);
    ev_node *e = node_ev(g);
    if (!e->has_pos)
        return 0;
    unit(u, dir);
    sub(d, e->pos, pt);
    double along = dot(d, u);
    for (int i = 0; i < 3; i++)
        t[i] = pt[i] + along * u[i] - e->pos[i];
    translation(m, t);
    return apply(s, g, CH_TRANSFORM, m, 0.0, NULL);
}

EXPORT int DCM3_dynamic_evaluate_ray(dcm_system *s, void *gn, double *pt, double *dir, int *res, int mode,
                                     int opt)
{
    (void)mode;
    (void)opt;
    ENTER(s);
    int type;
    if (!drag_begin(s, &type, res))
        return type;
    return drag_end(s, type, drag_onto_ray(s, stub_find(s, gn, KIND_G), pt, dir), res);
}

EXPORT int DCM3_dynamic_evaluate_ray2(dcm_system *s, int ng, void **gn, double *pt, double *dir, int *res,
                                      int mode, int opt)
{
    (void)mode;
    (void)opt;
    ENTER(s);
    int type, applied = 1;
    if (!drag_begin(s, &type, res))
        return type;
    for (int i = 0; i < ng; i++)
        applied &= drag_onto_ray(s, stub_find(s, gn[i], KIND_G), pt, dir);
    return drag_end(s, type, applied, res);
}

/*
 * Applies to each geometry the change its target names, a matrix or an internal freedom value,
 * then evaluates. Each outcome, and the whole, is SolvedExactly when applied, else Failed.
 */
static int move_and_evaluate(dcm_system *s, int n_geom, void **gn, double **mat, double *internal_freedom,
                             int *move_and_eval_target, int *outcome_array)
{
    int rv = SOLVED_EXACTLY, go = begin(s);
    for (int i = 0; i < n_geom; i++) {
        int change = move_and_eval_target != NULL ? move_change(move_and_eval_target[i]) : CH_TRANSFORM;
        int applied = go && apply(s, stub_find(s, gn[i], KIND_G), change, mat != NULL ? mat[i] : NULL,
                                  internal_freedom != NULL ? internal_freedom[i] : 0.0, NULL);
        if (outcome_array != NULL)
            outcome_array[i] = applied ? SOLVED_EXACTLY : MOVE_FAILED;
        if (!applied)
            rv = MOVE_FAILED;
    }
    if (!go)
        return MOVE_FAILED;
    finish(s);
    return rv;
}

EXPORT int DCM3_move_and_evaluate2(dcm_system *s, int n_geom, void **gn, double **mat, double *internal_freedom,
                                   int *move_and_eval_target, int mode)
{
    (void)mode;
    if (s == NULL)
        return MOVE_FAILED;
    ENTER(s);
    return move_and_evaluate(s, n_geom, gn, mat, internal_freedom, move_and_eval_target, NULL);
}

EXPORT int DCM3_move_and_evaluate3(dcm_system *s, int n_geom, void **gn, double **mat, double *internal_freedom,
                                   int *move_and_eval_target, int mode, int *outcome_array)
{
    (void)mode;
    if (s == NULL)
        return MOVE_FAILED;
    ENTER(s);
    return move_and_evaluate(s, n_geom, gn, mat, internal_freedom, move_and_eval_target, outcome_array);
}
